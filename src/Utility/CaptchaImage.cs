using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace ixdavan.Utility
{
	#region CaptchaImage Class
	/// <summary>
	/// Class to generate a CAPTCHA image.
	/// </summary>
	public partial class CaptchaImage
	{
		#region Constructors
		/// <summary>
		/// Creates a new CaptchaImage instance.
		/// </summary>
		/// <param name="s">
		/// String the CAPTCHA should display.
		/// </param>
		/// <param name="width">Width of the CAPTCHA.</param>
		/// <param name="height">Height of the CAPTCHA.</param>
		public CaptchaImage( string s, int width, int height )
		{
            // Fields are assigned before GenerateImage, which runs last in both constructors.
            this.text = s;
			this.SetDimensions( width, height );
			this.GenerateImage();
		}

		/// <summary>
		/// Creates a new CaptchaImage instance.
		/// </summary>
		/// <param name="s">
		/// String the CAPTCHA should display.
		/// </param>
		/// <param name="width">Width of the CAPTCHA.</param>
		/// <param name="height">Height of the CAPTCHA.</param>
		/// <param name="familyName">Font family name of the CAPTCHA.</param>
		public CaptchaImage( string s, int width, int height, string familyName )
		{
			this.text = s;
			this.SetDimensions( width, height );
			// The font is set after the size and before drawing. The three-argument constructor
			// never sets it, so familyName stays null there.
			this.SetFamilyName( familyName );
			this.GenerateImage();
		}
		#endregion
		
		#region Destructor

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="CaptchaImage"/> is reclaimed by garbage collection.
		/// </summary>
		~CaptchaImage()
		{
			// Passes false so the finalizer never touches the bitmap, which may already have been
			// finalized itself.
			Dispose( false );
		}

		#endregion
			
		#region Private Variables
		private string text;
		private int width;
		private int height;
		private string familyName;
		private Bitmap bitmap;
        /// <summary>
        /// Each instance gets its own Random, seeded when the field initializer runs.
        /// </summary>
        System.Random _rand = new Random();
        #endregion
		
		#region Public Properties

		/// <summary>
		/// Gets the CAPTCHA image text.
		/// </summary>
		public string Text
		{
			get { return this.text; }
		}

		/// <summary>
		/// Gets the CAPTCHA image.
		/// </summary>
		public Bitmap Image
		{
			get { return this.bitmap; }
		}

		/// <summary>
		/// Gets the width of the CAPTCHA image.
		/// </summary>
		public int Width
		{
			get { return this.width; }
		}

		/// <summary>
		/// Gets the height of the CAPTCHA image.
		/// </summary>
		public int Height
		{
			get { return this.height; }
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Releases all resources used by this <see cref="CaptchaImage"/>.
		/// </summary>
		public void Dispose()
		{
			// Suppressing finalization first means the finalizer will not run again after an
			// explicit Dispose.
			GC.SuppressFinalize( this );
			this.Dispose( true );
		}

		/// <summary>
		/// Releases managed resources when called with <see langword="true"/>.
		/// </summary>
		/// <param name="disposing">
		/// <see langword="true"/> to release the image; 
		/// <see langword="false"/> when called from the finalizer.
		/// </param>
		protected virtual void Dispose( bool disposing )
		{
			// Only an explicit Dispose call releases the bitmap.
			if ( disposing )
			{
				// Release managed resources
				this.bitmap.Dispose();
			}
		}

		/// <summary>
		/// Sets the image width and height.
		/// </summary>
		/// <param name="width">Width of the CAPTCHA image.</param>
		/// <param name="height">Height of the CAPTCHA image.</param>
		private void SetDimensions( int width, int height )
		{
			// Check the width
			if ( width <= 0 )
				throw new ArgumentOutOfRangeException( "width", width, 
					"Argument out of range, must be greater than zero." );
			// Reached only with a width above zero. Height is stored as given.
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Sets the font used for the CAPTCHA image text.
		/// </summary>
		/// <param name="familyName">Name of the font family.</param>
		private void SetFamilyName( string familyName )
		{
			// Set the font family name
			try
			{
				// The font is built only as a probe and disposed at once. If construction throws
				// for this name, the catch stores the generic serif family's name instead.
				Font font = new Font( familyName, 12F);
				this.familyName = familyName;
				font.Dispose();
			}
			catch
			{
				this.familyName = FontFamily.GenericSerif.Name;
			}
		}
		#endregion
	}
	#endregion
}
