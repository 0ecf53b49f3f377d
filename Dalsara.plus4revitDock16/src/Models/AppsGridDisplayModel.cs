/*
 * Holds layout sizes for the apps grid as static fields behind settable properties, so a value set
 * by one caller is seen by every reader in the process.
 */
namespace Dalsara.plus4revitDock16.Models
{
    public static class AppsGridDisplayModel
    {
		/// <summary>
		/// AppHeight and AppWidth read and write these two fields, not fields of their own name.
		/// </summary>
		private static int rowHeight = 70;
		private static int columnWidth = 80;

		/// <summary>
		/// Copied from columnWidth once, when the type initialises, so it starts at 80. Setting
		/// AppWidth later, for example to 100, leaves TopSpacingWidth at 80.
		/// </summary>
		private static int topSpacingWidth = columnWidth;
		private static int topSpacingHeight = 20;

		/// <summary>
		/// The icon panel and the icon are set and read separately, though both default to 48 by
		/// 48.
		/// </summary>
		private static int iconPanelWidth = 48;
		private static int iconPanelHeight = 48;

		private static int iconWidth = 48;
		private static int iconHeight = 48;

		private static int appNameWidth = 80;
		private static int appNameHeight = 16;

		public static int IconPanelWidth
		{
			get { return iconPanelWidth; }
			set { iconPanelWidth = value; }
		}

		public static int IconPanelHeight
		{
			get { return iconPanelHeight; }
			set { iconPanelHeight = value; }
		}

		public static int AppNameWidth
		{
			get { return appNameWidth; }
			set { appNameWidth = value; }
		}

		public static int AppNameHeight
		{
			get { return appNameHeight; }
			set { appNameHeight = value; }
		}

		public static int IconWidth
		{
			get { return iconWidth; }
			set { iconWidth = value; }
		}

		public static int IconHeight
		{
			get { return iconHeight; }
			set { iconHeight = value; }
		}

		public static int TopSpacingWidth
		{
			get { return topSpacingWidth; }
			set { topSpacingWidth = value; }
		}

		public static int TopSpacingHeight
		{
			get { return topSpacingHeight; }
			set { topSpacingHeight = value; }
		}

		public static int AppHeight
		{
			get { return rowHeight; }
			set { rowHeight = value; }
		}

		public static int AppWidth
		{
			get { return columnWidth; }
			set { columnWidth = value; }
		}
	}
}
