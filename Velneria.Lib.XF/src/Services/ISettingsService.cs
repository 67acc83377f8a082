/*
 * Declares key-based settings access with a generic typed read taking a fallback, and an untyped
 * write.
 */
namespace Velneria.Lib.XF.Services
{
	public interface ISettingsService
	{
		/// <summary>
		/// When the caller omits defaultValue, it is default(T), so null for reference types and 0
		/// for numbers.
		/// </summary>
		T GetValue<T>(string key, T defaultValue = default);
		void SetValue(string key, object value);
	}
}
