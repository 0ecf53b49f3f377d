/*
 * Defines attribute types that mark constructors and methods with the name of a licensed feature,
 * so that reflection over a marked member can read that name from FeatureName. Every feature type
 * is a sealed subclass of one abstract base attribute. Its parameterless constructor passes the
 * class's own Name constant to the base, which stores it. The feature types sit in the nested
 * Features class, while LicenseAttribute sits beside it with an empty name. Because each type
 * exposes Name as a const, other code can compare a FeatureName it has read against
 * Features.X.Name without building an attribute.
 */
using System;

namespace Dalsara.plus4revitDock16
{
    /// <summary>
    /// Because this outer class is internal, all the nested public types are visible only inside
    /// this assembly, whatever their own modifiers say.
    /// </summary>
    internal static class Tools4Bim_2015
    {
        /// <summary>
        /// Features that require different license purchase are defined inside this class
        /// </summary>
        public static class Features
        {
            /// <summary>
            /// Only constructors and methods can carry these attributes. AllowMultiple and
            /// Inherited are not set, so they keep their defaults: one instance per attribute type
            /// on a member, and the attribute is inherited by overriding methods.
            /// </summary>
            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            [System.Reflection.Obfuscation]
            public abstract class LicensedFeatureAttribute : Attribute
            {
                /// <summary>
                /// Being protected on an abstract class, this constructor runs only through a
                /// subclass, so no attribute exists without a concrete feature type choosing its
                /// name.
                /// </summary>
                protected LicensedFeatureAttribute(string featureName)
                {
                    // Nothing here checks the name for null or emptiness, so FeatureName holds
                    // exactly what the subclass passes.
                    FeatureName = featureName;
                }

                /// <summary>
                /// The setter is public, so a usage site may replace the name with named-argument
                /// syntax, and then FeatureName no longer matches the type's Name constant.
                /// </summary>
                [System.Reflection.Obfuscation]
                public string FeatureName { get; set; }
            }

            /// <summary>
            /// Each feature is its own type, so one member can carry several different features at
            /// once, such as RasManager and QuickTable, but not the same feature twice.
            /// </summary>
            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class RasManager : LicensedFeatureAttribute
            {
                /// <summary>
                /// A const string is copied into any assembly that refers to it when that assembly
                /// is compiled, so changing this text means recompiling those callers as well.
                /// </summary>
                public const string Name = "RAS Manager";

                /// <summary>
                /// The constructor takes no arguments, so writing [RasManager] alone is enough to
                /// tag a member with "RAS Manager".
                /// </summary>
                public RasManager() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CncMetalExporter : LicensedFeatureAttribute
            {
                public const string Name = "CNC Metal Exporter";

                public CncMetalExporter() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SortCope : LicensedFeatureAttribute
            {
                /// <summary>
                /// The ampersand is part of the name, so an exact string comparison must use "Sort
                /// &amp; Cope" and not a shortened or escaped form.
                /// </summary>
                public const string Name = "Sort & Cope";

                public SortCope() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class QuickTable : LicensedFeatureAttribute
            {
                public const string Name = "Quick Table";

                public QuickTable() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SmartBrowserFree : LicensedFeatureAttribute
            {
                /// <summary>
                /// "Smart Browser Free" is a string separate from "Smart Browser", "Smart Browser
                /// Pro", "Smart Browser Power" and "Smart Browser Simple", so an exact match on one
                /// never matches another.
                /// </summary>
                public const string Name = "Smart Browser Free";

                public SmartBrowserFree() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class Floor : LicensedFeatureAttribute
            {
                /// <summary>
                /// The class is named Floor but its name ends with a plus sign, so deriving the
                /// feature name from the type name would give a different string. The same holds
                /// for Wall, Rafter and the +M, +W and +RT variants.
                /// </summary>
                public const string Name = "Floor+";

                public Floor() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SmartWindow : LicensedFeatureAttribute
            {
                public const string Name = "Smart Window";

                public SmartWindow() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class Fabwindow : LicensedFeatureAttribute
            {
                public const string Name = "FABWindow";

                /// <summary>
                /// The casing here ("FABWindow") differs from the class name Fabwindow, so an
                /// ordinal comparison against the type name would fail.
                /// </summary>
                public Fabwindow() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CncExporter : LicensedFeatureAttribute
            {
                public const string Name = "CNC Exporter";

                public CncExporter() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SmartWalls : LicensedFeatureAttribute
            {
                public const string Name = "Smart Walls";

                public SmartWalls() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class UValue : LicensedFeatureAttribute
            {
                public const string Name = "U-Value";

                public UValue() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class Smartcoordinates : LicensedFeatureAttribute
            {
                /// <summary>
                /// This name has no space ("SmartCoordinates"), unlike most names in this class, so
                /// only the constant itself gives the exact text to compare.
                /// </summary>
                public const string Name = "SmartCoordinates";

                public Smartcoordinates() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class RHeating : LicensedFeatureAttribute
            {
                public const string Name = "R-Heating";

                public RHeating() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class Excel2r : LicensedFeatureAttribute
            {
                public const string Name = "Excel2R";

                public Excel2r() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class Smartcode : LicensedFeatureAttribute
            {
                public const string Name = "SmartCode";

                public Smartcode() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class WallM : LicensedFeatureAttribute
            {
                public const string Name = "Wall+M";

                public WallM() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CutOpeningLt : LicensedFeatureAttribute
            {
                public const string Name = "Cut Opening LT";

                public CutOpeningLt() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SmartRevit : LicensedFeatureAttribute
            {
                public const string Name = "Smart Revit";

                public SmartRevit() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SmartSelect : LicensedFeatureAttribute
            {
                public const string Name = "Smart Select";

                public SmartSelect() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class TrussM : LicensedFeatureAttribute
            {
                public const string Name = "Truss+M";

                public TrussM() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SmartAssemblies : LicensedFeatureAttribute
            {
                public const string Name = "Smart Assemblies";

                public SmartAssemblies() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SmartHangers : LicensedFeatureAttribute
            {
                public const string Name = "Smart Hangers";

                public SmartHangers() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SmartBrowserPower : LicensedFeatureAttribute
            {
                public const string Name = "Smart Browser Power";

                public SmartBrowserPower() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CutOpening : LicensedFeatureAttribute
            {
                public const string Name = "Cut Opening";

                public CutOpening() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class FloorM : LicensedFeatureAttribute
            {
                public const string Name = "Floor+M";

                public FloorM() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class TrussW : LicensedFeatureAttribute
            {
                public const string Name = "Truss+W";

                public TrussW() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SmartDimensions : LicensedFeatureAttribute
            {
                public const string Name = "Smart Dimensions";

                public SmartDimensions() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SmartBrowserPro : LicensedFeatureAttribute
            {
                public const string Name = "Smart Browser Pro";

                public SmartBrowserPro() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class Smartfilter : LicensedFeatureAttribute
            {
                public const string Name = "SmartFilter";

                public Smartfilter() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SmartFloors : LicensedFeatureAttribute
            {
                public const string Name = "Smart Floors";

                public SmartFloors() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class Rafter : LicensedFeatureAttribute
            {
                public const string Name = "Rafter+";

                public Rafter() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SmartDiffusers : LicensedFeatureAttribute
            {
                public const string Name = "Smart Diffusers";

                public SmartDiffusers() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class Smartreview : LicensedFeatureAttribute
            {
                public const string Name = "SmartReview";

                public Smartreview() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class InsertElements : LicensedFeatureAttribute
            {
                public const string Name = "Insert Elements";

                public InsertElements() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CurtainWallExporter : LicensedFeatureAttribute
            {
                public const string Name = "Curtain Wall Exporter";

                public CurtainWallExporter() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SmartSheets : LicensedFeatureAttribute
            {
                public const string Name = "Smart Sheets";

                public SmartSheets() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class DynamicLegend : LicensedFeatureAttribute
            {
                public const string Name = "Dynamic Legend";

                public DynamicLegend() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SmartBrowser : LicensedFeatureAttribute
            {
                /// <summary>
                /// This plain "Smart Browser" name is a prefix of the Free, Pro, Power and Simple
                /// variants, so a prefix or Contains check would match all of them; only an exact
                /// comparison separates them.
                /// </summary>
                public const string Name = "Smart Browser";

                public SmartBrowser() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SmartBrowserSimple : LicensedFeatureAttribute
            {
                public const string Name = "Smart Browser Simple";

                public SmartBrowserSimple() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class TrussRt : LicensedFeatureAttribute
            {
                public const string Name = "Truss+RT";

                public TrussRt() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class BuildingEnergy : LicensedFeatureAttribute
            {
                public const string Name = "Building Energy";

                public BuildingEnergy() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class Wall : LicensedFeatureAttribute
            {
                public const string Name = "Wall+";

                public Wall() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class RafterM : LicensedFeatureAttribute
            {
                public const string Name = "Rafter+M";

                public RafterM() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class FloorW : LicensedFeatureAttribute
            {
                public const string Name = "Floor+W";

                public FloorW() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class WallW : LicensedFeatureAttribute
            {
                public const string Name = "Wall+W";

                public WallW() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class BimTree : LicensedFeatureAttribute
            {
                public const string Name = "BIM Tree";

                public BimTree() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CutOpeningPro : LicensedFeatureAttribute
            {
                public const string Name = "Cut Opening Pro";

                public CutOpeningPro() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SmartSprinklers : LicensedFeatureAttribute
            {
                public const string Name = "Smart Sprinklers";

                public SmartSprinklers() : base(Name)
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SortMark : LicensedFeatureAttribute
            {
                public const string Name = "Sort Mark";

                public SortMark() : base(Name)
                {
                }
            }
        }

        /// <summary>
        /// This type derives from the same base as the feature types but sits outside Features, and
        /// its FeatureName equals none of the Name constants defined there.
        /// </summary>
        [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
        public sealed class LicenseAttribute : Features.LicensedFeatureAttribute
        {
            /// <summary>
            /// Passing string.Empty sets FeatureName to an empty string instead of leaving it null.
            /// </summary>
            public LicenseAttribute() : base(string.Empty)
            {
            }
        }
    }
}
