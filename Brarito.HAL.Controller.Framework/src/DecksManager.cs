/*
 * Holds the configured decks in one shared list. Load rebuilds the list from the Deck children of
 * a node and then initializes the inventory. GetDeck finds a deck by number, and ForAllDecksDo
 * visits decks in list order until the predicate returns false.
 */
using System.Collections.Generic;
using System.Xml;
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
    public class DecksManager
    {
        public static DecksManager Instance
        {
            get { return Singleton<DecksManager>.Instance; }
        }

        public List<Deck> Decks { get; } = new List<Deck>();

        /// <summary>
        /// Reads the Deck elements of the configuration and sets up the inventory for them.
        /// </summary>
        public void Load(XmlNode decks)
        {
            // Clearing first keeps a second Load from adding the decks twice.
            Decks.Clear();
            foreach (XmlNode node in decks.SelectNodes("Deck"))
                Decks.Add(Deck.FromXml(node));
            InventoryManager.Instance.Initialize();
        }

        public Deck GetDeck(int number)
        {
            // Returns null when no deck has that number.
            return Decks.Find(each => each.Number == number);
        }

        public void ForAllDecksDo(DecksPredicate predicate)
        {
            foreach (Deck deck in Decks)
            {
                if (!predicate(deck))
                    return;
            }
        }
    }
}
