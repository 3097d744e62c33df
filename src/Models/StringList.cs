/*
 * Immutable comma-separated list of strings kept in a normal form of trimmed, sorted items. The
 * constructor normalises the text, equality and hashing compare the stored string, and Add and
 * Remove return new lists rebuilt from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AddressBook.Models
{
	public class StringList : IEnumerable<String>
	{
		/// <summary>
		/// Empty list: an empty string splits to zero items.
		/// </summary>
		public static readonly StringList NullList = new StringList("");
		
		private readonly String value;
		public StringList(String value) {
			this.value = value;
			String[] split = Split();
			// Reformats only if items are out of order or padded: "b, a" becomes "a,b".
			if(!IsCorrectlyFormatted(split)) this.value = Reformat(split);
		}
		
		private String[] Split() {
			String[] split = value.Split(',');
			// Splitting an empty string gives one empty item, treated here as none.
			if(split.Length == 1 && split[0] == "") return new String[]{};
			return split;
		}
		
		private String Reformat(String[] split) {
			for(int i=0; i<split.Length; i++) {
				split[i] = split[i].Trim();
			}
			Array.Sort(split);
			return String.Join(",", split);
		}
		
		private bool IsCorrectlyFormatted(String[] split) {
			String last = "";
			foreach(String act in split) {
				// Items must not decrease; duplicates pass, so "a,a" stays.
				if(act.CompareTo(last) < 0) return false;
				if(act.StartsWith(" ") || act.EndsWith(" ")) return false;
				last = act;
			}
			return true;
		}
		
		public static StringList Parse(String source) {
			return new StringList(source);
		}
		
		public override String ToString() {
			return value;
		}
	
		public override int GetHashCode() {
			return value.GetHashCode();
		}
		
		/// <summary>
		/// Equal when the normalised strings match, so "b, a" equals "a,b".
		/// </summary>
		public override bool Equals(Object obj) {
			if(this == obj) {
				return true;
			} else {
				StringList other = obj as StringList;
				return other != null && value == other.value;
			}
		}
		
		/// <summary>
		/// Matches whole items only: "a,bc" contains "bc" but not "b".
		/// </summary>
		public bool Contains(String test) {
			foreach(String act in this) {
				if(act == test) return true;
			}
			return false;
		}
		
		public IEnumerator<String> GetEnumerator() {
			String[] split = Split();
			foreach(String act in split) {
				yield return act;
			}
		}
		
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
		
		public String this[int i] {
			get {
				// Each index access splits the string again.
				return Split()[i];
			}
		}
		
		public StringList Add(Tag tag) {
			return Add(tag.Name);
		}
	   
		public StringList Add(String item) {
			// Appending then re-normalising sorts the item into place: "a,c" plus "b" gives
			// "a,b,c".
			return new StringList(value + (value.Length > 0 ? "," : "") + item);
		}
		
		public StringList Remove(Tag tag) {
			return Remove(tag.Name);
		}
		
		public StringList Remove(String item) {
			List<String> l = new List<string>(Split());
			// Removes only the first match, so one copy of a duplicate remains.
			l.Remove(item);
			return new StringList( String.Join(",", l.ToArray()) );
		}
		
		/// <summary>
		/// Joins each handler result with commas, without normalising.
		/// </summary>
		public static String ListToString (IEnumerable array, ToStringHandler handler) {
			ArrayList al = new ArrayList();
			foreach(Object o in array) {
				al.Add(handler(o));
			}
			return String.Join(",", (String[])al.ToArray(typeof(String)));
		}
	}
}
