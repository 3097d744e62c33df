using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace AddressBook.Models
{
	/// <summary>
	/// In-memory vCard: an ordered list of raw fields read from and written back to an ISource;
	/// values stay escaped until read through Field.
	/// </summary>
	public class RawVCard
	{
		private ISource source;
		public RawVCard() : this(new NullSource()){}

		private readonly List<FieldImpl> fields = new List<FieldImpl>();

		public RawVCard(ISource source)
		{
			this.source = source;
		}

		/// <summary>
		/// Path on disk. This gets changed if the VCard is moved.
		/// </summary>
		public ISource Source
		{
			get { return source; }
			set { source = value; }
		}

		/// <summary>
		/// Gets a field with the specified definition.
		/// Parameters of the fieldDef are ignored
		/// </summary>
		public Field this[FieldDef def]
		{
			get { return new Field(this, def); }
		}

		/// <summary>
		/// The first field with a matching name wins; when def has parameters, only its first
		/// parameter is checked, and any others are ignored.
		/// </summary>
		private FieldImpl FindField(FieldDef def)
		{
			foreach (FieldImpl impl in fields)
			{
				if (impl.Name == def.Name)
				{
					// only check parameters if they were specified
					if (def.Parameters.Count == 0
							|| impl.Parameters.Contains(def.Parameters[0]))
					{
						return impl;
					}
				}
			}

			return null;
		}

		private FieldImpl AddField(FieldDef def)
		{
			FieldImpl impl = new FieldImpl(def.Name, "", def.Parameters);
			fields.Add(impl);
			return impl;
		}

		private void RemoveField(FieldImpl field)
		{
			fields.Remove(field);
		}

		public IEnumerable<Field> Fields()
		{
			foreach (FieldImpl field in fields)
			{
				yield return new Field(field);
			}
		}

		public void Save()
		{
			using (TextWriter writer = source.Writer)
			{
				writer.Write(ToString());
			}
		}

		/// <summary>
		/// Does nothing if fields are already present, so a loaded card is not read twice; call
		/// Unload first to force a reread.
		/// </summary>
		public void Load()
		{
			if (fields.Count == 0)
			{
				using (TextReader reader = source.Reader)
				{
					Load(reader);
				}
			}
		}

		public void Unload()
		{
			fields.Clear();
		}

		/// <summary>
		/// Populates VCard's fields by reading from the specified reader
		/// </summary>
		/// <param name="reader"></param>
		private void Load(TextReader reader)
		{
			// Reads one card, from BEGIN:VCARD through END:VCARD, leaving the reader positioned
			// after it so that LoadCards can read the next card from the same stream.
			FieldImpl currentField = null;

			//put the reader at the beginning, and check that it
			//is indeed a vcard
			string line = reader.ReadLine();
			if (line == null) return;
			// Blank lines between cards are skipped; an empty or all-blank remainder returns
			// without adding fields.
			while (line.Trim().Length == 0)
			{
				line = reader.ReadLine();
				if (line == null) return;
			}
			if (line != "BEGIN:VCARD")
				throw new Exception("stream should start with BEGIN:VCARD instead of " + line);

			while ((line = reader.ReadLine()) != null)
			{
				if (line == "END:VCARD")
				{
					return;
				}
				// A line starting with two spaces continues the previous field, which Bytes writes
				// when it wraps base64; a continuation before any field throws a
				// NullReferenceException.
				if (line.StartsWith("  "))
				{
					currentField.Value += "\n" + line;
				}
				else
				{
					int index = line.IndexOf(':');
					if (index == -1)
						throw new Exception(string.Format("don't know how to read vcard line : \n{0}", line));

					string name = line.Substring(0, index);
					string value = line.Substring(index + 1);
					string[] nameChunks = name.Split(';');

					name = nameChunks[0];
					List<string> parameters = new List<string>();
					for (int i = 1; i < nameChunks.Length; i++)
					{
						string parameter = nameChunks[i];
						parameters.Add(parameter);
					}

					// name could be "group.name"
					currentField = new FieldImpl(name, value, parameters.AsReadOnly());
					fields.Add(currentField);
				}
			}
		}

		/// <summary>
		/// Each card read from the stream gets its own fresh source from targetDir; the cards are
		/// not saved here.
		/// </summary>
		public static List<RawVCard> LoadCards(ISource source, SourceFactory targetDir)
		{
			List<RawVCard> list = new List<RawVCard>();
			using (TextReader reader = source.Reader)
			{
				while (reader.Peek() != -1) //EOF == -1
				{
					RawVCard card = new RawVCard(targetDir.GetNewSource());
					card.Load(reader);
					// Blank lines after the last card give a card with no fields, which is not one.
					if (card.fields.Count > 0) list.Add(card);
				}
			}
			return list;
		}

		/// <summary>
		/// Continuation lines are kept inside Value with their leading spaces, so writing them back
		/// reproduces the folded lines.
		/// </summary>
		public override string ToString()
		{
			StringBuilder result = new StringBuilder();
			result.Append("BEGIN:VCARD\n");
			foreach (FieldImpl field in fields)
			{
				result.Append(field.QualifiedName);
				foreach (string param in field.Parameters)
				{
					result.AppendFormat(";{0}", param);
				}
				result.AppendFormat(":{0}\n", field.Value);
			}
			result.Append("END:VCARD\n");
			return result.ToString();
		}

		public class FieldImpl
		{
			public string FieldGroup;
			public string Name;
			public string Value;
			public ReadOnlyCollection<string> Parameters;

			/// <summary>
			/// Only the first dot separates the group, e.g. "item3.X-ABADR" gives group "item3" and
			/// name "X-ABADR".
			/// </summary>
			public FieldImpl(string name, string value, ReadOnlyCollection<string> parameters)
			{
				// A field can be preceded by a group name, e.g. "home.ADR" or "item3.X-ABADR"
				int index = name.IndexOf(".");
				if (index != -1)
				{
					FieldGroup = name.Substring(0, index);
					name = name.Substring(index + 1);
				}
				this.Name = name;
				this.Value = value;
				this.Parameters = parameters;
			}

			public string QualifiedName
			{
				get
				{
					return FieldGroup != null
						? FieldGroup + "." + Name
						: Name;
				}
			}
		}

/*\
 * Note that there is a subtle distinction between Field and FieldImpl:
 * Field is meant to be held transiently, because it could be cannibalized
 * by a call to VCard.this[FieldDef]
\*/
		public class Field
		{
			private RawVCard card;
			private FieldDef def;
			private FieldImpl field;

			/// <summary>
			/// a field that may or may not exist
			/// </summary>
			public Field(RawVCard card, FieldDef def)
			{
				this.card = card;
				this.def = def;
				field = card.FindField(def);
			}

			/// <summary>
			/// a field that already exists
			/// </summary>
			public Field(FieldImpl field)
			{
				this.field = field;
			}

			/// <summary>
			/// the name that would be used if the field were output as raw vcard
			/// </summary>
			public string Name
			{
				get { return field != null ? field.Name : def.Name; }
			}

			/// <summary>
			/// the value of this field, unescaped into normal text
			/// </summary>
			public string Value
			{
				get { return Unescape(ValueWithoutEscaping); }
				set { ValueWithoutEscaping = Escape(value); }
			}

			/// <summary>
			/// the value of this field, but with escaping unaltered
			/// </summary>
			public string ValueWithoutEscaping
			{
				get { return field != null ? field.Value : null; }
				// Setting null or empty removes the field; setting a value on a missing field
				// appends a new one using def's parameters.
				set
				{
					if (string.IsNullOrEmpty(value))
					{
						if (field != null) card.RemoveField(field);
						return;
					}
					if (field == null) field = card.AddField(def);
						field.Value = value;
				}
			}

			public string[] Values
			{
				get { return UnescapeArray(ValueWithoutEscaping); }
				set { ValueWithoutEscaping = EscapeArray(value); }
			}

			/// <summary>
			/// Splits structured values on unescaped semicolons; a missing field gives an array of
			/// 5 nulls, matching the five parts of a name.
			/// </summary>
			private string[] UnescapeArray(string value)
			{
				if (value == null) return new string[5];
				if (value.IndexOf("\\;") == -1)
					return Value.Split(';');
				// Escaped semicolons are swapped for this marker before splitting, then restored;
				// a value that already contains the marker text would be split wrongly.
				const string guard = "[[don't guess]]";
				string[] result = value.Replace("\\;", guard).Split(';');
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = Unescape(result[i].Replace(guard, ";"));
				}
				return result;
			}

			private string EscapeArray(string[] value)
			{
				if (value == null) return null;
				string[] cloned = (string[]) value.Clone();
				for (int i = 0; i < cloned.Length; i++)
				{
					cloned[i] = Escape(cloned[i]);
				}
				return string.Join(";", cloned);
			}

			private string Unescape(string s)
			{
				if (s == null) return null;
				StringBuilder builder = new StringBuilder();
				for (int i = 0; i < s.Length; i++)
				{
					if (s[i] == '\\')
					{
						// A backslash at the very end of the value makes this index run past the
						// string and throws.
						char c = s[++i];
						switch (c)
						{
							case 'n':
								builder.Append('\n');
								break;
							case 't':
								builder.Append('\t');
								break;
							default:
								builder.Append(s[i]);
								break;
						}
					}
					else
					{
						builder.Append(s[i]);
					}
				}
				return builder.ToString();
			}

			private string Escape(string s)
			{
				if (s == null) return null;
				StringBuilder builder = new StringBuilder();
				for (int i = 0; i < s.Length; i++)
				{
					switch (s[i])
					{
						case '\n':
							builder.Append(@"\n");
							break;
						case '\t':
							builder.Append(@"\t");
							break;
						case '\r':
							// don't output anything
							break;
						case ';':
						case '\\':
							builder.Append('\\').Append(s[i]);
							break;
						default:
							builder.Append(s[i]);
							break;
					}
				}
				return builder.ToString();
			}

			public byte[] Bytes
			{
				get
				{
					if (ValueWithoutEscaping == null) return null;
					// Removes the wrapping spaces and newlines before decoding.
					string noWhitespace = Regex.Replace(ValueWithoutEscaping, @"[\r\n ]", "");
					return System.Convert.FromBase64String(noWhitespace);
				}
				set
				{
					// must break up into no more than 79 chars per line
					StringBuilder builder = new StringBuilder(System.Convert.ToBase64String(value));
					// The loop adds 3 to the length at every step; e.g. inserts go at 0, 79, 158,
					// so each line holds 76 base64 characters after its "\n  " prefix.
					for (int i = 0; i < builder.Length; i += 79)
					{
						builder.Insert(i, "\n  ");
					}
					ValueWithoutEscaping = builder.ToString();
				}
			}

			/// <summary>
			/// Throws if the field does not exist.
			/// </summary>
			public bool ContainsParameter(string param)
			{
				return field.Parameters.Contains(param);
			}

		}
	}
}
