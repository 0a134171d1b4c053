using System;

namespace Telvovel.XBF.UI
{
   #region Using Directives

   using System;
   using System.Windows.Forms;

   #endregion

   /// <summary>
   /// Use as a using block to have a busy cursor in the enclosed block.
   /// </summary>
   public class WaitCursor : IDisposable
   {
      #region Private fields

      private Cursor _oldCursor = Cursors.Default;

      #endregion

      #region Constructors and destructors

      /// <summary>
      /// Overloaded constructor. Stores the current cursor, before 
      /// changing the cursor to the WaitCursor.
      /// </summary>
      public WaitCursor()
      {
         // Saved before changing, so nested blocks restore in reverse order and the outermost
         // restores the original cursor.
         _oldCursor = Cursor.Current;
         // Windows Forms resets Cursor.Current once messages are processed again, so this suits
         // blocking work on the UI thread.
         Cursor.Current = Cursors.WaitCursor;
      }
      #endregion

      #region Public methods

      /// <summary>
      /// Resets the cursor back to the cursor saved 
      /// in constructor.
      ///
      /// NOTE: Any object with a Dispose() method should have
      ///       it called in a "using" statement, so this method
      ///       will be automatically called.
      /// </summary>
     public void Dispose()
      {
         // Calling this again only sets the saved cursor again.
         Cursor.Current = _oldCursor;
      }
      #endregion
   }
}
