/*
 * Stores one string key and one string value as a Realm object. While the object is unmanaged,
 * each property reads and writes a private field. Once it is managed, each property reads and
 * writes Realm storage instead. The nested helper creates instances and copies field values across
 * when an object is added.
 */
using Realms;
using Realms.Weaving;

namespace JallaVio.Model
{
    [Preserve(AllMembers = true, Conditional = false)]
	[Woven(typeof(DBSettingsObjektRealmHelper))]
	
    public class DBSettingsObjekt : RealmObject
    {
        private string _Key;
        [Preserve]
		[WovenProperty]
		public string Key
		{
			// Getter and setter both switch on IsManaged. An unmanaged write goes to _Key and
			// raises PropertyChanged; a managed write goes through SetValue.
			get => IsManaged ? (string)GetValue("Key") : this._Key;
			set 
			{ 
				if (!IsManaged)
				{
					this._Key = value;
					RaisePropertyChanged("Key");
				}
				else SetValue("Key", value); 
			}
		}
		
		private string _Value;
        [Preserve]
		[WovenProperty]
		public string Value
		{
			get => IsManaged ? (string)GetValue("Value") : this._Value;
			set 
			{ 
				if (!IsManaged)
				{
					this._Value = value;
					RaisePropertyChanged("Value");
				}
				else SetValue("Value", value); 
			}
		}
		
        [Preserve]
		public DBSettingsObjekt() 
		{
		}

		private class DBSettingsObjektRealmHelper : IRealmObjectHelper 
		{
			public RealmObjectBase CreateInstance()
			{
				return new DBSettingsObjekt();
			}

			[Preserve]
			public void CopyToRealm(RealmObjectBase instance, bool update, bool skipDefaults) 
			{
				// Each property is reassigned from its own backing field, so with the object
				// managed the setter moves the local value into storage. With skipDefaults set, a
				// null field is skipped.
				var castInstance = (DBSettingsObjekt)instance;

				if (!skipDefaults || castInstance._Key != default(string))
					castInstance.Key = castInstance._Key;
				if (!skipDefaults || castInstance._Value != default(string))
					castInstance.Value = castInstance._Value;
			}

			[Preserve]
			public bool TryGetPrimaryKeyValue(RealmObject instance, out object value) 
			{
				// This type has no primary key: value is set to null and false is returned.
				value = null;
				return false;
			}

			[Preserve]
			public DBSettingsObjektRealmHelper()
			{
			}
		}
	}
}
