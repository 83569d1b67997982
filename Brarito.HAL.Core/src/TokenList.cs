/*
 * The tokens of a statement, each wrapping its text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarito.HAL.Core
{
    [Serializable]
    public class Token
    {
        public Token(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    /// <summary>
    /// The tokens of one script statement, its mnemonic first.
    /// </summary>
    [Serializable]
    public class TokenList : List<Token>
    {
        /// <summary>
        /// Returns a copy without the first token and leaves the original list unchanged; an empty
        /// list gives an empty copy.
        /// </summary>
        public TokenList GetTokensAfterMnemonic()
        {
            var tokens = new TokenList();
            tokens.AddRange(this.Skip(1));
            return tokens;
        }
    }
}
