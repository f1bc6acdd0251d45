/*
 * Realm-persisted session with the same members as Session, keyed by id. Each scalar property
 * follows one pattern: while unmanaged it keeps its value in a private field and raises
 * PropertyChanged, and once managed it reads and writes the realm value whose name comes from
 * nameof, so renaming a property changes the name passed to the store. The speakers list is
 * getter-only and resolved lazily, and location links to a RealmLocation object.
 */
using System;
using Realms;
using System.Collections.Generic;

namespace DRABETRO.RealmObjects
{
	public class RealmSession : RealmObject
    {
		private long _id;
		private string _title;
		private DateTimeOffset _start;
		private DateTimeOffset _end;
		private IList<RealmSpeaker> _speakers;
		private RealmLocation _location;
		private string _description;
		private string _tag;
		private int _feedback;

		#pragma warning disable 0618
		/// <summary>
		/// Because id is the primary key, managed writes use the unique integer setter, unlike
		/// feedback.
		/// </summary>
		[PrimaryKey]
		[WovenProperty]
		[Preserve]
		public long id
		{
			get => IsManaged ? (long)GetRealmIntegerValue<long> (nameof (id)) : _id;
			set
			{
				if (!IsManaged)
				{
					_id = value;
					RaisePropertyChanged(nameof (id));
				}
				else
				{
					SetRealmIntegerValueUnique<long>(nameof (id), value);
				}
			}
		}

		[Preserve]
		[WovenProperty]
		public string title 
		{
			get => IsManaged ? GetStringValue (nameof (title)) : _title; 
			set
			{
				if (!IsManaged)
				{
					_title = value;
					RaisePropertyChanged(nameof (title));
				}
				else
				{
					SetStringValue(nameof (title), value);
				}
			}
		}

		[Preserve]
		[WovenProperty]
		public DateTimeOffset start
		{
			// Both times use the DateTimeOffset accessors; while unmanaged, an unset value is
			// default(DateTimeOffset).
			get => IsManaged ? GetDateTimeOffsetValue (nameof (start)) : _start;
			set
			{
				if (!IsManaged)
				{
					_start = value;
					RaisePropertyChanged(nameof (start));
				}
				else
				{
					SetDateTimeOffsetValue(nameof (start), value);
				}
			}
		}

		[Preserve]
		[WovenProperty]
		public DateTimeOffset end
		{
			get => IsManaged ? GetDateTimeOffsetValue (nameof (end)) : _end;
			set
			{
				if (!IsManaged)
				{
					_end = value;
					RaisePropertyChanged(nameof (end));
				}
				else
				{
					SetDateTimeOffsetValue(nameof (end), value);
				}
			}
		}

		[Preserve]
		[WovenProperty]
		public IList<RealmSpeaker> speakers
		{
			get
			{
				// Cached after first access: a managed object keeps the list from GetListValue,
				// and an unmanaged one gets a new empty List that collects speakers before the
				// object is stored.
				if (_speakers == null)
				{
					if (IsManaged)
					{
						_speakers = GetListValue<RealmSpeaker> (nameof (speakers));
					}
					else
					{
						_speakers = new List<RealmSpeaker>();
					}
				}

				return _speakers;
			}
		}

		[Preserve]
		[WovenProperty]
		public RealmLocation location
		{
			// Managed reads fetch the linked object on each access; unmanaged reads return the
			// field, which is null until set.
			get => IsManaged ? GetObjectValue<RealmLocation> (nameof (location)) : _location;
			set
			{
				if (!IsManaged)
				{
					_location = value;
					RaisePropertyChanged(nameof (location));
				}
				else
				{
					SetObjectValue(nameof (location), value);
				}
			}
		}

		[Preserve]
		[WovenProperty]
		public string description 
		{
			get => IsManaged ? GetStringValue (nameof (description)) : _description;
			set
			{
				if (!IsManaged)
				{
					_description = value;
					RaisePropertyChanged(nameof (description));
				}
				else
				{
					SetStringValue(nameof (description), value);
				}
			}
		}

		[Preserve]
		[WovenProperty]
		public string tag
		{
			get => IsManaged ? GetStringValue (nameof (tag)) : _tag;
			set
			{
				if (!IsManaged)
				{
					_tag = value;
					RaisePropertyChanged(nameof (tag));
				}
				else
				{
					SetStringValue(nameof (tag), value);
				}
			}
		}

		[Preserve]
		[WovenProperty]
		public int feedback
		{
			get => IsManaged ? (int)GetRealmIntegerValue<int> (nameof (feedback)) : _feedback;
			set
			{
				if (!IsManaged)
				{
					_feedback = value;
					RaisePropertyChanged(nameof (feedback));
				}
				else
				{
					SetRealmIntegerValue<int>(nameof (feedback), value);
				}
			}
		}
		#pragma warning restore 0618
	}
}
