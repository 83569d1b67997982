/*
 * Implements the STATS script instruction, which reads its first operand as an operation name and
 * writes reports into a Statistics folder under the kiosk logs path. Parsing copies every token
 * after the mnemonic into the operands. Execution creates the folder if it is missing and copies
 * any existing report file to a backup. It then overwrites the report with the controller's
 * problem locations, and for Log it also writes three counter values. Clear returns after the
 * folder step and writes nothing.
 */
using System;
using System.IO;
using Brarito.HAL.Controller.Framework;
using Brarito.HAL.Core;

namespace Brarito.HAL.Script.Framework
{
  [Serializable]
  public class StatisticsInstruction : Instruction
  {
    /// <summary>
    /// Cached path, built on the first read of StatisticsDirectory and reused afterwards, so the
    /// configured logs path is read only once.
    /// </summary>
    private static string m_statsDirectory;

    private static string StatisticsDirectory
    {
      get
      {
        if (!string.IsNullOrEmpty(m_statsDirectory)) { return m_statsDirectory;  }
        m_statsDirectory = Path.Combine(ControllerConfiguration.Instance.KioskLogsPath, "Statistics");
        return m_statsDirectory;
      }
    }

    enum Operations
    {
      Log,
      Clear,
      LogUnknown
    }

    public override string Mnemonic
    {
      get { return "STATS"; }
    }

    protected override void OnParse(TokenList tokens, ExecutionResult result)
    {
      TokenList toks = tokens.GetTokensAfterMnemonic();
      Operands.AddRange(toks);
    }

    protected override void OnExecute(ExecutionResult result)
    {
      // Matching ignores case, so "log" and "LOG" both select Log; a name that is not one of the
      // three operations makes Enum.Parse throw.
      Operations op = (Operations)(Enum.Parse(typeof(Operations), Operands[0].Value, true));

      // Always make it.
      if (!Directory.Exists(StatisticsDirectory))
      {
        try
        {
          Directory.CreateDirectory(StatisticsDirectory);
        }
        catch (Exception e)
        {
          LogHelper.Instance.Log("Unable to create statistics directory.", e);
          return;
        }
      }

      if (Operations.Log == op)
      {
        string outputFile = Path.Combine(StatisticsDirectory, "HAL-stats.log");

        if (File.Exists(outputFile))
        {
          try
          {
            // The backup is made before the writer below truncates the file, so if the backup
            // fails the report is skipped and the previous contents are kept.
            FileHelper.CreateBackup(outputFile, BackupAction.Copy);
          }
          catch (Exception e)
          {
            LogHelper.Instance.Log("Unable to backup statistics file.", e);
            return;
          }
        }

        // StreamWriter(path) replaces any existing content rather than appending, so each run
        // leaves only the latest report.
        using (var writer = new StreamWriter(outputFile))
        {
          // Log known issues.
          ControllerConfiguration.Instance.LogProblemLocations(writer);

          // Log some counter values.
          LogCounterValue(writer, "CameraCaptureFailures", "Camera failure");
          LogCounterValue(writer, "MCCorrectedCommErrors", "Corrected motion control communication failure");
          LogCounterValue(writer, "MCCommFailures", "Motion control communication failure");
        }
      }
      else if (Operations.Clear == op)
      {
        return;
      }
      else if (Operations.LogUnknown == op)
      {
        string outputFile = Path.Combine(StatisticsDirectory, "EmptyStuck.txt");

        if (File.Exists(outputFile))
        {
          try
          {
            FileHelper.CreateBackup(outputFile, BackupAction.Copy);
          }
          catch (Exception e)
          {
            LogHelper.Instance.Log("Unable to backup summary file.", e);
            return;
          }
        }

        using (var writer = new StreamWriter(outputFile))
        {
          // Unlike the Log branch, the problem-location dump that follows this header passes
          // MarkLocationUnknownThreshold to LogProblemLocations.
          writer.WriteLine("Dump of empty/stuck causing UNKNOWNs.");
          // Log known issues.
          ControllerConfiguration.Instance.LogProblemLocations(writer, ControllerConfiguration.Instance.MarkLocationUnknownThreshold);
        }
      }
    }

    /// <summary>
    /// A counter that cannot be found is reported as 0 rather than failing, for example "Camera
    /// failure counter has a value of 0".
    /// </summary>
    void LogCounterValue(TextWriter writer, string counterName, string friendlyName)
    {
      var counter = CounterManager.Instance.Find(counterName);
      var value = 0;

      if (counter != null) { value = counter.Value; }

      writer.WriteLine("{0} counter has a value of {1}", friendlyName, value);
    }
  }
}
