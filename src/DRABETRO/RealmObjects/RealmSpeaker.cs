/*
 * Realm-persisted speaker with three string properties and no primary key. Each switches on
 * IsManaged: unmanaged, the value sits in a private field and PropertyChanged is raised; managed,
 * it is read from and written to the realm string value named via nameof.
 */
using Realms;

namespace DRABETRO.RealmObjects
{
	public class RealmSpeaker : RealmObject
    {
		private string _name;
		private string _image;
		private string _position;

		#pragma warning disable 0618
		[Preserve]
		[WovenProperty]
		public string name
		{
			get => IsManaged ? GetStringValue (nameof (name)) : _name;
			set
			{
				// Only this unmanaged branch calls RaisePropertyChanged; the managed write does
				// not call it here.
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

		[Preserve]
		[WovenProperty]
		public string image
		{
			get => IsManaged ? GetStringValue (nameof (image)) : _image;
			set
			{
				if (!IsManaged)
				{
					_image = value;
					RaisePropertyChanged(nameof (image));
				}
				else
				{
					SetStringValue(nameof (image), value);
				}
			}
		}

		[Preserve]
		[WovenProperty]
		public string position
		{
			get => IsManaged ? GetStringValue (nameof (position)) : _position;
			set
			{
				if (!IsManaged)
				{
					_position = value;
					RaisePropertyChanged(nameof (position));
				}
				else
				{
					SetStringValue(nameof (position), value);
				}
			}
		}
		#pragma warning restore 0618
	}
}
