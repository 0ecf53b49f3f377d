/*
 * Turns a ToolGroup value into display text; the two methods share no state and differ only in the
 * keys and English texts chosen for BimSolution, Tool, Pack and the default case.
 */
using Dalsara.plus4revitDock16.Models.Activation;
using Tallenex.Dock.Api.Model.Apps;

namespace Dalsara.plus4revitDock16.Views.WPF.Extensions
{
    public static class ToolGroupUtils
    {
        /// <summary>
        /// Plural localized group headings; unknown groups fall back to the Tools heading.
        /// </summary>
        public static string GetDisplayName(ToolGroup group)
        {
            switch (group)
            {
                case ToolGroup.BimSolution:
                    return Ac.Mui.Localization.GetString("groupBIMSolutions", "BIM Solutions");
                case ToolGroup.Tool:
                    return Ac.Mui.Localization.GetString("groupTools", "Tools");
                case ToolGroup.Pack:
                    return Ac.Mui.Localization.GetString("groupBIMToolPacks", "BIM Tool Packs");
                case ToolGroup.ThirdParty:
                    return Ac.Mui.Localization.GetString("group3rdParty", "3rd Party");
                // Trial and AwaitingActivation use label keys rather than group keys, the same
                // keys LicenceInformationFromApp uses for its licence status text.
                case ToolGroup.Trial:
                    return Ac.Mui.Localization.GetString("labelTrial", "Trial"); 
          case ToolGroup.AwaitingActivation:
                    return Ac.Mui.Localization.GetString("labelNotActivated", "Not Activated");
                // The Tool case and the default give the same result, so a new ToolGroup member
                // needs its own case here and in GetDisplayNameSingle to get a different heading.
                default:
                    return Ac.Mui.Localization.GetString("groupTools", "Tools");
            }
        }

        /// <summary>
        /// Singular forms of the group names; ThirdParty, Trial and NotActivated use the same keys
        /// as the plural headings.
        /// </summary>
        public static string GetDisplayNameSingle(ToolGroup group)
        {
            switch (group)
            {
                case ToolGroup.BimSolution:
                    return Ac.Mui.Localization.GetString("groupBIMSolution", "BIM Solution");
                case ToolGroup.Tool:
                    return Ac.Mui.Localization.GetString("groupTool", "Tool");
                case ToolGroup.Pack:
                    return Ac.Mui.Localization.GetString("groupBIMToolPack", "BIM Tool Pack");
                case ToolGroup.ThirdParty:
                    return Ac.Mui.Localization.GetString("group3rdParty", "3rd Party");
                case ToolGroup.Trial:
                    return Ac.Mui.Localization.GetString("labelTrial", "Trial");
                case ToolGroup.AwaitingActivation:
                    return Ac.Mui.Localization.GetString("labelNotActivated", "Not Activated");
                // Mirrors the default of GetDisplayName, falling back to the singular Tool
                // wording.
                default:
                    return Ac.Mui.Localization.GetString("groupTool", "Tool");
            }
        }
    }
}
