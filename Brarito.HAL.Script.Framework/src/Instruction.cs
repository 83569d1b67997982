/*
 * Gives script statements a common base in which Parse and Execute are the public entry points and
 * hand straight to OnParse and OnExecute. OnParse does nothing by default, so an instruction
 * without operands need only implement OnExecute.
 */
using System;
using Brarito.HAL.Core;

namespace Brarito.HAL.Script.Framework
{
    /// <summary>
    /// One statement of a script program: parsed once from its tokens, then executed.
    /// </summary>
    [Serializable]
    public abstract class Instruction
    {
        protected Instruction()
        {
            Operands = new TokenList();
        }

        public abstract string Mnemonic { get; }

        public TokenList Operands { get; private set; }

        public void Parse(TokenList tokens, ExecutionResult result)
        {
            OnParse(tokens, result);
        }

        public void Execute(ExecutionResult result)
        {
            OnExecute(result);
        }

        protected virtual void OnParse(TokenList tokens, ExecutionResult result)
        {
        }

        protected abstract void OnExecute(ExecutionResult result);

        protected void AddError(string code, string message, ErrorList errors)
        {
            // Errors carry the mnemonic in their details, naming the instruction that raised them.
            errors.Add(Error.NewError(code, message, Mnemonic));
        }
    }
}
