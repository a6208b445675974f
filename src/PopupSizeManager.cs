/*
 * Stores a popup's width and height in the database-scope configuration, with keys formed from the
 * popup name. Each value falls back to the default passed to the constructor. GetWindowSize reads
 * both values and uses the default instead of any value outside the int range. SetWindowSize
 * writes a measured size back.
 */
namespace Rendazo.DalraNex.Services
{
	using System.Windows;

	using Rendazo.DalraNex.Services.Configurations;

	public class PopupSizeManager
	{
		private const string Module = "PopupSizeManager";
		private readonly string _popupName;
		private readonly double _defaultWidth;
		private readonly double _defaultHeight;

		public PopupSizeManager(string popupName, double defaultWidth, double defaultHeight)
		{
			this._popupName = popupName;
			this._defaultWidth = defaultWidth;
			this._defaultHeight = defaultHeight;
		}

		/// <summary>
		/// The key is the popup name plus ".Width", so a popup named "Search" uses "Search.Width".
		/// </summary>
		private double Width
		{
			get
			{
				return Config.GetDoubleProperty(Module, this._popupName + ".Width", this._defaultWidth);
			}

			set
			{
				Config.SetProperty(Config.Scope.Database, Module, this._popupName + ".Width", value);
			}
		}

		private double Height
		{
			get
			{
				return Config.GetDoubleProperty(Module, this._popupName + ".Height", this._defaultHeight);
			}

			set
			{
				Config.SetProperty(Config.Scope.Database, Module, this._popupName + ".Height", value);
			}
		}

		public Size GetWindowSize()
		{
			// The getter queries the configuration on every access, so Width is read up to three
			// times on this line.
			double width = this.Width < int.MinValue || this.Width > int.MaxValue ? this._defaultWidth : this.Width;
			double height = this.Height < int.MinValue || this.Height > int.MaxValue ? this._defaultHeight : this.Height;

			return new Size(width, height);
		}

		public void SetWindowSize(Size actualSize)
		{
			this.Width = actualSize.Width;
			this.Height = actualSize.Height;
		}
	}
}
