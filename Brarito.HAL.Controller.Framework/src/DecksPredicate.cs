namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Defines a predicate for the Deck type.
  /// </summary>
  /// <param name="deck">The deck to test the predicate against.</param>
  /// <returns>True to affect the predicate operation, false to fail it.</returns>
  public delegate bool DecksPredicate( Deck deck );
}
