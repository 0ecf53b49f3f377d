/*
 * Tests whether the current user can write in a folder by creating, writing and deleting a
 * uniquely named text file there. It returns true only if all three steps succeed; every failure
 * path sets errorMessage and returns false instead of throwing.
 */
#region Namespaces

using System;
using System.IO;
using Ac.Mui;

#endregion


namespace Dalsara.plus4revitDock16.Utils
{
   public static class PermissionsChecker
   {
      #region Methods

      /// <summary>
      /// Checks that current user has permissions inside a directory.
      /// </summary>
      /// <param name="path"></param>
      /// <param name="errorMessage"></param>
      /// <param name="createIfAbsent"></param>
      /// <returns></returns>
      public static Boolean CheckPermissionsInFolder( string path, ref string errorMessage, Boolean createIfAbsent = true )
      {
         // A GUID name avoids touching any existing file; the loop draws a new name in the
         // unlikely case one already exists.
         var fileName = Guid.NewGuid() + ".txt";
         var fullPath = Path.Combine( path, fileName );
         while( File.Exists( fullPath ) ) { fileName = Guid.NewGuid() + ".txt"; fullPath = Path.Combine( path, fileName ); }

         try
         {
            // When createIfAbsent is false a missing folder is not created and falls through to
            // the localized "does not exist" message.
            if( !Directory.Exists( path ) )
            {
               if( createIfAbsent )
               {
                  Directory.CreateDirectory( path );
               }
            }
            if( Directory.Exists( path ) )
            {
               try
               {
                  // FileMode.Create needs create rights; the write proves write rights as well.
                  using( var fs = new FileStream( fullPath, FileMode.Create ) )
                  {
                     using( TextWriter tw = new StreamWriter( fs ) )
                     {
                        tw.WriteLine( "testing permissions" );
                     }
                  }
                  // Deleting also checks delete rights; a failure here returns false through the
                  // catches below.
                  File.Delete( fullPath );
               }
               catch( UnauthorizedAccessException ex )
               {
                  errorMessage = ex.Message;
                  return false;
               }
               catch( Exception otherEx )
               {
                  errorMessage = otherEx.Message;
                  return false;
               }
            }
            else
            {
               // The localized template receives the path as its format argument.
               errorMessage = string.Format(Localization.GetString("messageExpectedDirectoryDoesNotExist"),path);
               return false;
            }
         }
         catch( Exception outerEx )
         {
            errorMessage = outerEx.Message;
            return false;
         }

         // Last cleanup attempt; its errors are ignored and do not change the true result.
         try
         {
            if( File.Exists( fullPath ) )
            {
               File.Delete( fullPath );
            }
         }
         catch
         {
            // Do nothing...
         }


         return true;
      }
      #endregion
   }
}
