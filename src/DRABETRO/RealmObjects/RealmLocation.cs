/*
 * Realm-persisted location whose two properties switch on IsManaged: before the object is added to
 * a realm they use private fields and raise change notifications, and afterwards they read and
 * write the stored value named by nameof.
 */
using Realms;

namespace DRABETRO.RealmObjects
{
	public class RealmLocation : RealmObject
    {
		private int _id;
		private string _name;

		#pragma warning disable 0618
		[Preserve]
		[WovenProperty]
		public int id
		{
			get => IsManaged ? (int)GetRealmIntegerValue<int> (nameof (id)) : _id;
			set
			{
				if (!IsManaged)
				{
					_id = value;
					RaisePropertyChanged(nameof (id));
				}
				else
				{
					SetRealmIntegerValue<int>(nameof (id), value);
				}
			}
		}

		[Preserve]
		[WovenProperty]
		public string name
		{
			get => IsManaged ? GetStringValue (nameof (name)) : _name;
			set
			{
				if (!IsManaged)
				{
					_name = value;
					RaisePropertyChanged(nameof (name));
				}
				else
				{
					SetStringValue(nameof (name), value);
				}
			}
		}
		#pragma warning restore 0618
	}
}
