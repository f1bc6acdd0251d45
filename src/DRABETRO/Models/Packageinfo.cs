/*
 * A plain data holder for one package's id, authors and licence text.
 */
namespace DRABETRO {
	public class Packageinfo {
		public string id { get; set; }
		public string authors { get; set; }
		public string licence { get; set; }
	}
}
