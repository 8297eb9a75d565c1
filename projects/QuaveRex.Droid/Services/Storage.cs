/*
 * Persists string settings in the app's private SharedPreferences file. Read and write failures
 * are logged at debug level and never thrown.
 */
using Android.App;
using Android.Content;
using Application = Android.App.Application;

namespace Services;

public class Storage : IStorage
{
	private static readonly Logger _log = ServicesLoggerBuilder.Get();

	private readonly ISharedPreferences _preferences;

	public Storage()
	{
		_preferences = Application.Context.GetSharedPreferences("_name_", FileCreationMode.Private);
	}

	public string? LoadString(string key, string defaultValue)
	{
		try
		{
			return _preferences.GetString(key, defaultValue);
		}
		catch (Exception ex)
		{
			_log.Debug($"{nameof(LoadString)} Exception:{ex}");
			// On failure the caller's default is returned, the same as for a missing key.
			return defaultValue;
		}
	}

	public void SaveString(string key, string value)
	{
		try
		{
			// Android using SharedPreferences
			var edit = _preferences.Edit();
			// A null value deletes the key, so a later LoadString returns the default.
			if (value == null)
				edit.Remove(key);
			else
				edit.PutString(key, value);
			// Commit writes synchronously, so the value is stored before SaveString returns.
			edit.Commit();
		}
		catch (Exception ex)
		{
			_log.Debug($"{nameof(SaveString)} Exception:{ex}");
		}
	}
}
