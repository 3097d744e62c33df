/*
 * Holds the address book in memory: a list of tags whose first entry is the computed all-cards
 * tag, plus the selected tag and card, and raises events as these change. Cards come from the
 * source factory through Load or Import, and take their tag memberships from the VCardCache. Save
 * writes a card and, when its tag list changed, moves it between tags. DeleteTag, RenameTag and
 * the per-card tag edits all load the card, change its Tags and then call Save, and Save can call
 * DeleteTag back when a tag empties. Dispose writes the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
 
namespace AddressBook.Models
{
    public class Model : IDisposable
    {
        public event GroupHandler TagAdded;
        public event GroupHandler TagRemoved;
        public event GroupHandler SelectedTagChanged;
        public event CardHandler CardAdded;
        public event CardHandler SelectedCardChanged;
        public event CardHandler CardChanged;
 
        private SourceFactory dir;
        private VCardCache cache;
 
        /// <summary>
        /// The constructor places this tag first in tags and makes it the initial selection; a card
        /// joins it only once the card's source exists.
        /// </summary>
        private Tag allCards = Tag.AllCardsGroup();
        private List<Tag> tags = new List<Tag>();
        private Tag selectedTag;
        private VCard selectedCard;
 
        public Model(SourceFactory dir)
        {
            this.dir = dir;
            this.cache = new VCardCache(dir);
            tags.Add(allCards);
            selectedTag = allCards;
        }
 
        public void AddCard(VCard card)
        {
            // A new card, whose source doesn't exist yet, is left out of allCards here; Save adds
            // it on the first write.
            if (!card.IsNew) allCards.Add(card);
 
            // Tag membership comes from the cache rather than from the card's own fields, so a
            // card that hasn't been loaded still lands in its tags.
            foreach (string tagName in cache.GetTags(card))
            {
                FindOrCreateTag(tagName).Add(card);
            }
            if (CardAdded != null) CardAdded(card);
        }
 
        public VCardCache CardCache
        {
            get { return cache; }
        }
        public VCard AddCard()
        {
            VCard card = new VCard(dir.GetNewSource());
            // A computed tag such as all-cards isn't stored on the card. Otherwise the new card
            // starts in the selected tag, which marks it dirty, so its first Save files it into
            // that tag.
            if (!selectedTag.IsComputedTag)
            {
                card.Tags = card.Tags.Add(selectedTag);
            }
            AddCard(card);
            SelectedCard = card;
            return card;
        }
 
        public void DeleteCard(VCard card)
        {
            // Only membership is dropped: tags left empty stay in the list, and listeners learn of
            // the deletion through CardChanged.
            foreach (Tag tag in tags)
            {
                if (tag.Contains(card)) tag.Remove(card);
            }
 
            card.Delete();
            if (CardChanged != null) CardChanged(card);
        }
 
        public Tag AllCards()
        {
            return allCards;
        }
 
        public Tag AddTag(string name)
        {
            SelectedTag = FindOrCreateTag(name);
            return SelectedTag;
        }
 
        public void DeleteTag(Tag tag)
        {
            // Each Save below removes the card from this tag, so the loop ends when the tag is
            // empty; when the last card leaves, Save itself calls DeleteTag on this tag again.
            while (tag.Count > 0)
            {
                VCard card = tag[0];
                // Load first fills the card from its file, so the snapshot taken by the Tags
                // assignment and the fields that Save writes are the stored ones rather than the
                // defaults.
                card.Load();
                card.Tags = card.Tags.Remove(tag);
                Save(card);
            }
            // Returns here when the nested DeleteTag from Save has already removed the tag, so
            // TagRemoved fires once.
            if (!tags.Remove(tag)) return;
            // Falls back to the last tag in the list, e.g. the all-cards tag when it is the only
            // tag left.
            if (tag == SelectedTag) SelectedTag = tags[tags.Count - 1];
            if (TagRemoved != null) TagRemoved(tag);
        }
 
        public void RenameTag(Tag tag, string name)
        {
            if (name == tag.Name) return;
 
            // An existing tag with the target name is reused, which merges the two tags.
            Tag newTag = FindOrCreateTag(name);
            // Iterates a copy because Save removes each card from tag while the loop runs.
            foreach (VCard card in new ArrayList(tag))
            {
                card.Load();
                card.Tags = card.Tags.Remove(tag);
                card.Tags = card.Tags.Add(newTag);
                Save(card);
            }
            // Set after the loop so it overrides any fallback selection made by the nested
            // DeleteTag; the DeleteTag call that follows then finds the tag already gone and
            // returns.
            SelectedTag = newTag;
            DeleteTag(tag);
        }
 
        private Tag FindOrCreateTag(string name)
        {
            Tag result = FindTag(name);
            if (result == null)
            {
                tags.Add(result = new Tag(name));
                if (TagAdded != null) TagAdded(result);
            }
            return result;
        }
 
        /// <summary>
        /// Uses a case-sensitive exact match and returns the first tag with that name, or null.
        /// </summary>
        public Tag FindTag(string name)
        {
            foreach (Tag tag in tags)
            {
                if (tag.Name == name) return tag;
            }
            return null;
        }
 
        /// <summary>
        /// Returns the live list, so changes made by callers bypass the tag events.
        /// </summary>
        public List<Tag> Tags
        {
            get { return tags; }
        }
 
        public Tag SelectedTag
        {
            get
            {
                return selectedTag;
            }
            set
            {
                // Raises the event even when the value is unchanged.
                selectedTag = value;
                if (SelectedTagChanged != null) SelectedTagChanged(value);
            }
        }
 
        public VCard SelectedCard
        {
            get
            {
                return selectedCard;
            }
            set
            {
                selectedCard = value;
                if (SelectedCardChanged != null) SelectedCardChanged(value);
            }
        }
 
        public CardToHtml CardToHtml
        {
            get
            {
                // Builds a new converter on each read.
                return new CardToHtml(dir, CardEditor.Template.DefaultTemplate);
            }
        }
 
        public void Save(VCard card)
        {
            // Checked before card.Save, because after that call the source exists and IsNew turns
            // false.
            if (card.IsNew)
            {
                allCards.Add(card);
            }
            // IsDirty is tested first because CopyOfOriginal is null on a clean card. The tag
            // comparison must also run before card.Save, which clears the snapshot.
            if (card.IsDirty && !card.Tags.Equals(card.CopyOfOriginal.Tags))
            {
                StringList oldTags = card.CopyOfOriginal.Tags;
                StringList newTags = card.Tags;
                // Example: old tags family and work with new tags work and golf puts the card into
                // golf (creating that tag if needed) and takes it out of family, deleting family
                // if it is left empty.
                foreach (string tagName in newTags)
                {
                    if (!oldTags.Contains(tagName))
                    {
                        FindOrCreateTag(tagName).Add(card);
                    }
                }
                foreach (string tagName in oldTags)
                {
                    if (!newTags.Contains(tagName))
                    {
                        Tag tag = FindTag(tagName);
                        if (tag != null)
                        {
                            tag.Remove(card);
                            if (tag.Count == 0) DeleteTag(tag);
                        }
                    }
                }
            }
            card.Save();
            // Records the saved card in the cache that AddCard reads tag names from.
            cache.UpdateCache(card);
            if (CardChanged != null) CardChanged(card);
        }
 
        public void Import(ISource source)
        {
            foreach (VCard card in VCard.LoadCards(source, dir))
            {
                // Duplicates are found by comparing in-memory field values with the cards already
                // in allCards, so only fields those cards have loaded take part.
                if (!CardIsAlreadyPresent(card))
                {
                    // Saved before AddCard so the source exists and AddCard puts the card into
                    // allCards.
                    card.Save();
                    AddCard(card);
                }
            }
        }
 
        private bool CardIsAlreadyPresent(VCard card)
        {
            foreach (VCard card1 in allCards)
            {
                if (card.ExactlyMatches(card1)) return true;
            }
            return false;
        }
 
        public void Load(Control control)
        {
            cache.Load();
            // Only sources whose name ends in .vcf become cards; the check is case-sensitive.
            foreach (ISource source in dir.AllSources())
            {
                if (source.Name.EndsWith(".vcf"))
                {
                    VCard card = new VCard(source);
                    if (control != null)
                    {
                        // Control.Invoke runs AddCard on the control's UI thread and waits for it
                        // to finish, so the handlers that AddCard raises can update controls.
                        control.Invoke(new CardHandler(AddCard), new object[] { card });
                    }
                    else
                    {
                        AddCard(card);
                    }
                }
            }
        }
 
        public void AddTagToCard(Tag tag, VCard card)
        {
            // Loads first so that Save writes back the stored fields; DeleteTag relies on the same
            // step.
            card.Load();
            card.Tags = card.Tags.Add(tag);
            Save(card);
        }
 
        public void RemoveTagFromCard(Tag tag, VCard card)
        {
            card.Load();
            card.Tags = card.Tags.Remove(tag);
            Save(card);
        }
 
        public string FullPath(VCard card)
        {
            // Requires the factory to be a FileSourceFactory; any other factory makes the cast
            // throw InvalidCastException.
            return Path.GetFullPath(((FileSourceFactory)dir).FullName(card.Path));
        }
 
        public void Dispose()
        {
            // Persists the tag cache; the cards themselves are written only by Save.
            cache.Save();
        }
    }
}
