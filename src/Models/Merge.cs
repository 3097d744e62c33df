using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
 
namespace AddressBook.Models
{
    /// <summary>
    /// Compares a card with its peer field by field and builds the card that replaces both.
    /// </summary>
    public class Merge
    {
        private readonly VCard card;
        private VCard peer;
        private VCard result;
        private readonly List<FieldDef> fields = new List<FieldDef>();
        private readonly Dictionary<FieldDef, MergeStatus> statuses = new Dictionary<FieldDef, MergeStatus>();
 
        public Merge(VCard card)
        {
            this.card = card;
            card.Load();
        }
 
        public void MergeTo(VCard peer)
        {
            this.peer = peer;
            peer.Load();
            foreach (KeyValuePair<FieldDef, object> pair in card) AddField(pair.Key);
            foreach (KeyValuePair<FieldDef, object> pair in peer) AddField(pair.Key);
        }
 
        private void AddField(FieldDef field)
        {
            if (statuses.ContainsKey(field)) return;
            bool left = Holds(Left(field));
            bool right = Holds(Right(field));
            if (!left && !right) return;
            fields.Add(field);
            if (!right) statuses[field] = MergeStatus.LEFT;
            else if (!left) statuses[field] = MergeStatus.RIGHT;
            else statuses[field] = Same(Left(field), Right(field)) ? MergeStatus.SAME : MergeStatus.CONFLICT;
        }
 
        private static bool Holds(object value)
        {
            Address address = value as Address;
            return address != null ? !address.IsEmpty() : Convert.ToString(value).Length > 0;
        }
 
        private static bool Same(object left, object right)
        {
            byte[] leftBytes = left as byte[];
            byte[] rightBytes = right as byte[];
            if (leftBytes != null && rightBytes != null) return leftBytes.SequenceEqual(rightBytes);
            return Object.Equals(left, right);
        }
 
        /// <summary>
        /// The fields that either card holds.
        /// </summary>
        public List<FieldDef> Fields
        {
            get { return fields; }
        }
 
        public object Left(FieldDef field)
        {
            return card.GetValue(field);
        }
 
        public object Right(FieldDef field)
        {
            return peer.GetValue(field);
        }
 
        public MergeStatus Status(FieldDef field)
        {
            return statuses[field];
        }
 
        /// <summary>
        /// Picks the side of a conflict: LEFT or RIGHT.
        /// </summary>
        public void Choose(FieldDef field, MergeStatus side)
        {
            statuses[field] = side;
        }
 
        /// <summary>
        /// The merged card, saved in a file of its own on first use: the peer's value where only
        /// the peer has the field or its side was chosen, else the card's.
        /// </summary>
        public VCard Result
        {
            get
            {
                if (result != null) return result;
                result = card.Clone();
                foreach (FieldDef field in fields)
                {
                    if (statuses[field] == MergeStatus.RIGHT) result.SetValue(field, Right(field));
                }
                result.Save();
                Image photo = result.Photo;
                if (photo != null) result.Photo = photo;
                return result;
            }
        }
    }
}
