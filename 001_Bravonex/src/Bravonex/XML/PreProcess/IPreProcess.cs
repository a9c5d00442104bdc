/*
 * Declares a preprocess step that takes a constant table and a remote root, and signals completion
 * through onFinish.
 */
using Bravonex.Class;
namespace Bravonex.XML.PreProcess
{
	////変数置き換えのプリロード
	public interface IPreProcess
	{
		void Eval (ConstantValueTable table, string remoteRoot, System.Action onFinish);
	}
}
