/*
 * Locates a ribbon tab and panel in the Autodesk ribbon by tab Id and a panel source Id built from
 * both names.
 */
using Ac.Mui;
using System.Windows.Forms;

namespace Dalsara.plus4revitDock16.Utils
{
   public static class RevitRibbonUtils
   {
      /// <summary>
      /// For tab "Tools" and panel "Export" the panel source Id must equal
      /// "CustomCtrl_%Tools%Export". Both outputs stay null if nothing matches; break leaves only
      /// the panel loop, so a later tab with the same Id can overwrite the result.
      /// </summary>
      public static void Find( string tabName, string panelName, out Autodesk.Windows.RibbonTab foundTab, out Autodesk.Windows.RibbonPanel foundPanel )
      {
         foundTab = null;
         foundPanel = null;

         var revitRibbon = Autodesk.Windows.ComponentManager.Ribbon;
         foreach( var ribbonTab in revitRibbon.Tabs )
         {
            if( ribbonTab.Id == tabName )
            {
               foreach( var ribbonPanel in ribbonTab.Panels )
               {
                  if( ribbonPanel.Source.Id == "CustomCtrl_%" + tabName + "%" + panelName )
                  {
                     foundTab = ribbonTab;
                     foundPanel = ribbonPanel;
                     break;
                  }
               }
            }
         }
      }
   }
}
