/*
 * Wraps Xamarin.Forms Application.Current.Properties as a string key-value store. Reads return an
 * empty string, or the given default, for missing keys, and writes and removals reject empty keys.
 * Nothing reaches disk until Save calls SavePropertiesAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvteFen.Services.Interfaces;
using Xamarin.Forms;

namespace EvteFen.Services
{
	public class PropertiesService : IPropertiesService
	{
		public string GetProperty(string property)
		{
			if (string.IsNullOrEmpty(property)) return string.Empty;

			if (Application.Current.Properties.ContainsKey(property))
				return (Application.Current.Properties[property]).ToString();

			return string.Empty;
		}

		public bool GetPropertyBool(string property, bool defaultValue=false)
		{
			// An empty key returns false rather than defaultValue. Stored text that
			// Convert.ToBoolean cannot read as a boolean makes it throw.
			if (string.IsNullOrEmpty(property)) return false;

			if (Application.Current.Properties.ContainsKey(property))
				return Convert.ToBoolean( (Application.Current.Properties[property]).ToString());

			return defaultValue;
		}

		public bool SetProperty(string property, string value)
		{
			// An empty value is refused, so an entry cannot be blanked by writing "";
			// RemoveProperty must be used instead.
			if (string.IsNullOrEmpty(property) || string.IsNullOrEmpty(value)) return false;
			Application.Current.Properties[property] = value;
			return true;
		}

		public bool SetPropertyBool(string property, bool value)
		{
			if (string.IsNullOrEmpty(property)) return false;
			Application.Current.Properties[property] = value.ToString();
			return true;
		}

		public bool RemoveProperty(string property)
		{
			if (string.IsNullOrEmpty(property)) return false;

			return Application.Current.Properties.Remove(property);
		}

		public async Task Save()
		{
			await Application.Current.SavePropertiesAsync();
		}
	}
}
