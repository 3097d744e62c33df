/*
 * Sets which card fields are shown and under which label, as two parallel lists filled from one
 * flat argument list. Index i of Labels belongs to index i of Fields. The merge form looks labels
 * up in DefaultTemplate.
 */
using System.Collections.Generic;
using AddressBook.Models;
 
namespace AddressBook.CardEditor
{
    /// <summary>
    /// The fields a card shows, in order, each with its label.
    /// </summary>
    public class Template
    {
        /// <summary>
        /// The order here is the display order: a card pane initialised with this template builds
        /// one row per pair, from top to bottom.
        /// </summary>
        public static readonly Template DefaultTemplate = new Template(
            "first", VCard.FIRST_NAME,
            "middle", VCard.MIDDLE_NAME,
            "last", VCard.LAST_NAME,
            "company", VCard.COMPANY,
            "title", VCard.TITLE,
            "role", VCard.ROLE,
            "home #", VCard.HOME_NUMBER,
            "work #", VCard.WORK_NUMBER,
            "mobile", VCard.CELL_NUMBER,
            "fax #", VCard.FAX_NUMBER,
            "home email", VCard.HOME_EMAIL,
            "work email", VCard.WORK_EMAIL,
            "home page", VCard.URL,
            "home", VCard.HOME_ADDRESS,
            "work", VCard.WORK_ADDRESS,
            "birthday", VCard.BIRTHDAY,
            "AIM", VCard.AIM,
            "Yahoo", VCard.YAHOO,
            "MSN", VCard.MSN,
            "tags", VCard.TAGS,
            "note", VCard.NOTE);
 
        public readonly List<string> Labels = new List<string>();
        public readonly List<FieldDef> Fields = new List<FieldDef>();
 
        /// <summary>
        /// Takes pairs of a label and its field.
        /// </summary>
        public Template(params object[] labelsAndFields)
        {
            // The arguments must alternate a string and a FieldDef. With an odd count, the last i
            // + 1 is past the end and throws, and a value of the wrong type fails its cast.
            for (int i = 0; i < labelsAndFields.Length; i += 2)
            {
                Labels.Add((string)labelsAndFields[i]);
                Fields.Add((FieldDef)labelsAndFields[i + 1]);
            }
        }
    }
}
