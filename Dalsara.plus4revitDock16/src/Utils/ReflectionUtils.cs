/*
 * Looks up types and methods by reflection.
 */
#region Namespaces

using System;
using System.Linq;
using System.Reflection;

#endregion

namespace Dalsara.plus4revitDock16.Utils
{
   public static class ReflectionUtils
   {
      #region Methods

      /// <summary>
      /// Returns the first type in GetTypes order that is assignable to T, which can be T itself,
      /// an interface or an abstract type; null if none match.
      /// </summary>
      public static Type GetInterfaceImplementation<T>( Assembly assembly )
      {
         var types = from type in assembly.GetTypes()
                     where typeof( T ).IsAssignableFrom( type )
                     select type;

         return types.FirstOrDefault();
      }

      /// <summary>
      /// Compares only the simple Name, so types with the same name in different namespaces match
      /// the first one found.
      /// </summary>
      public static Type FindType( Assembly assembly, string typeName )
      {
         var types = from type in assembly.GetTypes()
                     where type.Name == typeName
                     select type;

         return types.FirstOrDefault();
      }


      /// <summary>
      /// Finds only non-public instance methods; returns null when no such method exists.
      /// </summary>
      public static MethodInfo GetMethod<T>( string name )
      {
         return typeof( T ).GetMethod( name, BindingFlags.NonPublic | BindingFlags.Instance );
      }

      #endregion
   }
}
