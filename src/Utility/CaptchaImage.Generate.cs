/*
 * Renders the captcha text into a new bitmap stored in the bitmap field, layer by layer: a light
 * random background, six light Bézier curves, each character centred in its own equal-width cell
 * with random offset, angle and dark colour, then random dark pixels. GetInstalledFamilyName picks
 * the font, all randomness comes from _rand, and width and height must be positive for the Bitmap
 * to be created.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace ixdavan.Utility
{
	/// <summary>
	/// CaptchaImage 的绘图部分
	/// </summary>
	public partial class CaptchaImage
	{
		#region Private Methods

		/// <summary>
		/// Draws this.text into a new this.bitmap of width x height:
		/// light background, noise lines, each character slightly turned and moved, noise dots.
		/// </summary>
		private void GenerateImage()
		{
			Bitmap bmp = new Bitmap( this.width, this.height );
			Graphics g = Graphics.FromImage( bmp );
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.TextRenderingHint = TextRenderingHint.AntiAlias;

			// Background
			g.Clear( Color.FromArgb( 235 + _rand.Next( 20 ), 235 + _rand.Next( 20 ), 235 + _rand.Next( 20 ) ) );

			// Noise lines
			for ( int i = 0; i < 6; i++ )
			{
				Pen pen = new Pen( Color.FromArgb( 150 + _rand.Next( 80 ), 150 + _rand.Next( 80 ), 150 + _rand.Next( 80 ) ), 1F );
				g.DrawBezier( pen,
					_rand.Next( this.width ), _rand.Next( this.height ),
					_rand.Next( this.width ), _rand.Next( this.height ),
					_rand.Next( this.width ), _rand.Next( this.height ),
					_rand.Next( this.width ), _rand.Next( this.height ) );
				pen.Dispose();
			}

			// Text
			string s = ( this.text == null ? "" : this.text );
			if ( s.Length > 0 )
			{
				float cell = (float)this.width / s.Length;
				// Size is the smaller of 75% of the height and 120% of a cell, floored at 6px;
				// e.g. width 200, height 50, five characters: cell 40, size min(37.5, 48) = 37.5.
				float size = Math.Min( this.height * 0.75F, cell * 1.2F );
				if ( size < 6F ) size = 6F;
				Font font = new Font( this.GetInstalledFamilyName(), size, FontStyle.Bold, GraphicsUnit.Pixel );

				for ( int i = 0; i < s.Length; i++ )
				{
					string c = s.Substring( i, 1 );
					SizeF cs = g.MeasureString( c, font );
					// The glyph centre sits mid-cell, jittered up to ±10% of the cell across and
					// ±10% of the height down; cell 40 and height 50 give ±4 and ±5 px.
					float x = cell * i + cell / 2F + ( _rand.Next( 21 ) - 10 ) * cell / 100F;
					float y = this.height / 2F + ( _rand.Next( 21 ) - 10 ) * this.height / 100F;

					SolidBrush brush = new SolidBrush( Color.FromArgb( _rand.Next( 120 ), _rand.Next( 120 ), _rand.Next( 120 ) ) );
					// Translating before rotating turns the glyph about its own centre, since it
					// is drawn at minus half its measured size; ResetTransform keeps each
					// transform from adding onto the next character's.
					g.TranslateTransform( x, y );
					g.RotateTransform( _rand.Next( 51 ) - 25 );
					g.DrawString( c, font, brush, -cs.Width / 2F, -cs.Height / 2F );
					g.ResetTransform();
					brush.Dispose();
				}
				font.Dispose();
			}

			// Noise dots
			int dots = this.width * this.height / 40;
			// One dot per 40 pixels by integer division, e.g. 200×50 gives 250, written straight
			// into the bitmap over the text.
			for ( int i = 0; i < dots; i++ )
			{
				bmp.SetPixel( _rand.Next( this.width ), _rand.Next( this.height ),
					Color.FromArgb( _rand.Next( 200 ), _rand.Next( 200 ), _rand.Next( 200 ) ) );
			}

			g.Dispose();
			this.bitmap = bmp;
		}

		/// <summary>
		/// this.familyName when that font is installed, else a generic serif font
		/// (Mono substitutes unknown names silently).
		/// </summary>
		private string GetInstalledFamilyName()
		{
			if ( this.familyName != null )
			{
				foreach ( FontFamily ff in FontFamily.Families )
				{
					// Matched without case, returning the installed spelling.
					if ( string.Compare( ff.Name, this.familyName, true ) == 0 )
						return ff.Name;
				}
			}
			return FontFamily.GenericSerif.Name;
		}
		#endregion
	}
}
