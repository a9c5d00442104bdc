/*
 * Two preprocess steps that feed a ConstantValueTable and report completion through onFinish.
 * Define hands its element to the table parser chosen by its type attribute and finishes at once.
 * Include loads a text asset from remoteRoot and src, parses it as XML, evaluates every recognised
 * child step, and signals onFinish only after each of those children has finished.
 */
using System;
using System.Xml.Linq;
using Bravonex.Helper;
using Bravonex.Class;
using Bravonex.Lib.Asset;

namespace Bravonex.XML.PreProcess
{
public class Define : IPreProcess
{
	private string type;
	private XElement elem;
	
	public Define(XElement e)
	{
		elem = e;
		type = e.AttributeNNStrictString("type");
	}
	
	public void Eval(ConstantValueTable table, string remoteRoot, System.Action onFinish)
	{
		switch (type) {
		case "script":
			table.ParseScript(elem);
			break;
		case "style":
			table.ParseStyle(elem);
			break;
		case "image":
			table.ParseImage(elem);
			break;
		case "expression":
			table.ParseExpression(elem);
			break;
		default:
			// An unknown type throws before onFinish is called, so the caller gets no completion
			// signal.
			throw new Exception("Unknown define type:"+type);
		}
		onFinish.Call();
	}
}

public class Include : IPreProcess
{
	private string src;
	
	public Include(XElement e)
	{
		src = e.AttributeNNString("src");
	}
	
	public void Eval(ConstantValueTable table, string remoteRoot, System.Action onFinish)
	{
		var includeFactory = BravonexAssetCache.Instance.CreateFactoryByStorategy<string>(Bravonex.Asset.CreateText.New(remoteRoot, src));
		var includeAsset = includeFactory.Create();
		includeAsset.AddLoadCallback((string text) => {
			var xdoc = XDocument.Parse(text);
			var xelems = PreProcessParser.Parse(xdoc.Root.Elements());
			
			var sync = new Synchronize();
			// Each child step receives its own completion callback from members.Add(), and
			// onFinish is attached to sync only after all children have been handed theirs.
			using (var members = sync.Start()) {
				foreach (var elem in xelems) {
					elem.Eval(table, remoteRoot, members.Add());
				}
			}
			sync.AddCallback(onFinish);
		});
	}
}

}
