/*
 * Implements the TIMESTAMP instruction. It takes no operands and pushes the current local time, as
 * a string, onto the top of the active execution context's stack.
 */
using System;

namespace Brarito.HAL.Script.Framework
{
  [Serializable]
  public class TimeStampInstruction : Instruction
  {
    public override string Mnemonic
    {
      get { return "TIMESTAMP"; }
    }

    protected override void OnParse(Core.TokenList tokens, ExecutionResult result)
    {
      base.OnParse(tokens, result);

      var operands = tokens.GetTokensAfterMnemonic();
      if (operands.Count <= 0) { return; }

      AddError("C002", "The TIMESTAMP mnemonic does not support operands.", result.Errors);
    }

    protected override void OnExecute(ExecutionResult result)
    {
      // ToString() with no arguments uses the current culture's default date and time format.
      ExecutionEngine.Instance.ActiveContext.PushTop(DateTime.Now.ToString());
    }
  }
}
