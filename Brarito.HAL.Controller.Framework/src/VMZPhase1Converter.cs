using System.IO;
using Brarito.HAL.Core;
using Brarito.HAL.DataStorage;

namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// This class exists to read the VMZ as left in phase 1 in order to transition the
  /// information into the new database format for the VMZ provider.
  /// </summary>
  public class VMZPhase1Converter
  {
    /// <summary>
    /// Conversion runs only when the EnableVMZ option is on; otherwise one line goes to the log and
    /// nothing is read.
    /// </summary>
    public void UpgradeToNewPhase( TextWriter log )
    {
      if ( !IsEnabled )
      {
        log.Write( "The VMZ is not configured - no upgrade." );
        return;
      }
      ConvertLegacyData( log );
    }

    /// <summary>
    /// Gets the string that represents the database file that contains the
    /// VMZ database to convert.
    /// </summary>
    /// <remarks>
    /// The default location is $(HALROOT)/data/halvmz.vdb3
    /// </remarks>
    public static string LegacyDatabase
    {
      get
      {
        // The path is built once and cached in a static field, and rebuilt only while it is null
        // or empty.
        if ( string.IsNullOrEmpty( m_database ) )
          m_database = Path.Combine( RuntimeService.Instance.AssemblyDirectory, "data\\HALVMZ.vdb3" );
        return m_database;
      }
    }

    private void ConvertLegacyData( TextWriter log )
    {
      // A missing legacy file means there is nothing to convert, and it returns without writing to
      // the log.
      if ( !File.Exists( LegacyDatabase ) )
        return; // no work to do.
      var helper = new VistaDBHelper( LegacyDatabase, true );
      // query the data to bring it into the new context.
      const string query = "SELECT Deck, Slot, InventoryFlags FROM [VMZ]";
      // Each row is read by ordinal, so the reads below rely on the query's column order of Deck,
      // Slot, InventoryFlags.
      helper.ExectuteSelectQuery( r =>
      {
        int deck = r.ReadInt( 0 );
        int slot = r.ReadInt( 1 );
        // Flags are stored as a 64-bit value to match the long underlying type of MerchFlags.
        var flags = (MerchFlags) r.ReadInt64( 2 );
        var d = DecksManager.Instance.GetDeck( deck );
        if ( d == null )
          return;
        d.ExcludeSlot( slot, false );
        d.UpdateMerchFlag( flags, slot );
      }, query );
    }

    private bool IsEnabled { get { return SecretOptions.Instance.GetValue( "EnableVMZ", false ); } }

    private static string m_database;
  }
}
