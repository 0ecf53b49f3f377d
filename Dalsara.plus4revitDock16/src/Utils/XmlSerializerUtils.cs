/*
 * Reads and writes XML through XmlSerializer, mostly returning null or returning early instead of
 * throwing. File paths pass through PrepareFileName on both writing and reading, so they resolve
 * to the same file. CreateXmlReader can route a URL through the system default proxy using the
 * default credentials.
 */
#region Namespaces

using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

#endregion

namespace Dalsara.plus4revitDock16.Utils
{
   public static class XmlSerializerUtils
   {
      /// <summary>
      /// Uses the proxy route only when Start.UseDefaultProxy is set and the default proxy returns
      /// an address other than the URL itself, meaning the URL is not bypassed.
      /// </summary>
      public static XmlReader CreateXmlReader( string url )
      {
         XmlReader reader=null;
         try
         {
            if( Start.UseDefaultProxy && !Equals( System.Net.WebRequest.DefaultWebProxy.GetProxy( new Uri( url ) ),url ) )
            {
               var xmlSettings = new XmlReaderSettings();

               var resolver = new XmlUrlResolver();

               var proxyUri = System.Net.WebRequest.DefaultWebProxy.GetProxy( new Uri( url ) );

               var myProxy = new System.Net.WebProxy( proxyUri, false )
               {
                  
                  Credentials = System.Net.CredentialCache.DefaultCredentials
               };
               resolver.Proxy = myProxy;

               xmlSettings.XmlResolver = resolver;


               reader = XmlReader.Create( url, xmlSettings );
            }
         }catch
         {
            // Any failure turns the proxy off for all later calls and falls back to a plain
            // reader.
            Start.UseDefaultProxy = false;
            reader=null;
         }
         
         // The plain reader is also used whenever no proxy applies; exceptions from this call are
         // not caught.
         if(reader==null)
            reader = XmlReader.Create( url );
         
         return reader;
      }

      #region Serialize XML

      /// <summary>
      /// Returns without writing if building the serializer throws ExternalException; other
      /// exceptions reach the caller.
      /// </summary>
      public static void SerializeXml( object oSerializationObject, string sFileName )
      {

         XmlSerializer xmlse = null;
         try
         {
            xmlse = new XmlSerializer( oSerializationObject.GetType() );
         }
         catch( System.Runtime.InteropServices.ExternalException )
         {
            return;
         }
         SerializeXMLToFile( oSerializationObject, sFileName, xmlse );
      }

      public static void SerializeXMLToFile( object oSerializationObject, string sFileName, XmlSerializer serializer )
      {
         sFileName = PrepareFileName( sFileName );

         // FileMode.Create overwrites any existing file at that path.
         using ( var fs = new FileStream( sFileName, FileMode.Create ) )
         {
            serializer.Serialize( fs, oSerializationObject );
         }
      }


      /// <summary>
      /// Removes only angle brackets, so "a&lt;b&gt;.xml" becomes "ab.xml"; other invalid path
      /// characters remain.
      /// </summary>
      public static string PrepareFileName( string fileName )
      {
         var ret = fileName;

         ret = ret.Replace( "<", "" );
         ret = ret.Replace( ">", "" );

         return ret;
      }

      #endregion

      #region Deserialize XML

      /// <summary>
      /// The existence check uses the raw path, while DeserializeXml checks again after stripping
      /// brackets.
      /// </summary>
      public static object DeserializeXmlFromPath( Type oSerializationClass, string fullPath )
      {
         if( File.Exists( fullPath ) )
         {
            return DeserializeXml( oSerializationClass, fullPath, false );
         }
         return null;
      }

      /// <summary>
      /// Returns null if the file is missing or if construction or deserialization throws for any
      /// reason.
      /// </summary>
      public static object DeserializeXml( Type oSerializationClass, string sFileName,
                                         Boolean useFileStreamForDeserializer = false )
      {
         sFileName = PrepareFileName( sFileName );

         if( !File.Exists( sFileName ) )
         {
            return null;
         }

         object ret;
         try
         {
            var xmlse = new XmlSerializer( oSerializationClass );

            if( useFileStreamForDeserializer )
            {
               using ( var fs = new FileStream( sFileName, FileMode.Open, FileAccess.Read ) )
               {
                  ret = xmlse.Deserialize( fs );
               }
            }
            else
            {
               // Setting XmlResolver to null stops the reader from fetching external resources
               // referenced in the file.
               using ( var rd = new XmlTextReader( new StreamReader( sFileName ) ) { XmlResolver = null } )
               {
                  ret = xmlse.Deserialize( rd );
               }
            }
         }
         catch
         {
            return null;
         }
         return ret;
      }

      /// <summary>
      /// Returns null for null, empty or whitespace input and for any deserialization failure.
      /// </summary>
      public static object DeserializeXml( string s, Type oSerializationClass )
      {
         try
         {
            if(!string.IsNullOrWhiteSpace(s))
            {
               var xs = new XmlSerializer( oSerializationClass );

               object ret=null;
               using(var sr = new StringReader( s ))
               {
                  ret = xs.Deserialize( sr );
               }
               return ret;
            }
         }catch
         {
            // Do nothing...
         }
            return null;
         }
      #endregion
   }
}
