/*
 * Shared spacing value and Verdana 8-point regular and bold fonts for the interface.
 */
using System.Drawing;

namespace AddressBook {
	public class Styles {
		public const int Spacing = 2;
		public static Font NormalFont = new Font("Verdana", 8);
		public static Font BoldFont = new Font("Verdana", 8, FontStyle.Bold);
    }
}
