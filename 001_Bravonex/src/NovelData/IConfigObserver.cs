/*
 * Declares callbacks for changes to float, bool and string config fields, each identified by field
 * name.
 */
namespace NovelData
{
	public interface IConfigObserver
	{
		void OnFloatValueChange (string field, float value);
		void OnBoolValueChange (string field, bool value);
		void OnStringValueChange (string field, string value);
	}
}
