namespace Buildistic {

	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// CanvasControl
	///
	/// This extends the UserControl class to provide a more useful
	/// GUI component for designing games. Use it exactly as you
	/// would any other User Control.
	///
	/// Key Features
	///		- View Windowing (Like many other editors)
	///		- Visual Grid System
	public class CanvasControl : UserControl {

		private System.ComponentModel.IContainer components;

		public float zoomFactor = 1f;

		public float offsetX = 0f;
		public float offsetY = 0f;

		public bool showGrid = true;

		public CanvasControl() {
			InitializeComponent();
			centerView();
		}

		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.DoubleBuffered = true;
			this.Name = "CanvasControl";
			this.Size = new Size( 133, 126 );
		}

		/// <summary>
		/// World Y points up and screen Y points down. With Width 200, zoom 2 and offsetX 5, screen
		/// x 150 maps to world x 20, and worldToScreenX(20) gives 150 back.
		/// </summary>
		public float screenToWorldX( float x ) {
			return ( x - Width / 2f ) / zoomFactor - offsetX;
		}

		public float screenToWorldY( float y ) {
			return ( Height / 2f - y ) / zoomFactor - offsetY;
		}

		public float worldToScreenX( float x ) {
			return ( x + offsetX ) * zoomFactor + Width / 2f;
		}

		public float worldToScreenY( float y ) {
			return Height / 2f - ( y + offsetY ) * zoomFactor;
		}

		public void centerView() {
			zoomFactor = 1;
			offsetX = offsetY = 0;
			Invalidate();
			Global.Status = "View reset to default";
		}

		public void zoomIn() {

			if( zoomFactor >= 1 ) {
				zoomFactor += 1;
			} else {
				zoomFactor *= 2;
			}

			Invalidate();
			// The "%" format multiplies by 100, so a zoom of 0.5 shows as "50%" and 3 shows as
			// "300%".
			Global.Status = "Zoom  " + zoomFactor.ToString( "####%" );

		}

		public void zoomIn( float sx, float sy ) {

			float wx = screenToWorldX( sx );
			float wy = screenToWorldY( sy );

			// Above 1x the zoom steps by whole units. At or below 1x it doubles. From 0.5 this
			// gives 1, 2, 3.
			if( zoomFactor >= 1 ) {
				zoomFactor += 1;
			} else {
				zoomFactor *= 2;
			}

			// Shift the offset by how far that world point moved so it stays under the cursor. For
			// this to work, the world point must be read before the zoom changes.
			offsetX += screenToWorldX( sx ) - wx;
			offsetY += screenToWorldY( sy ) - wy;

			Invalidate();
			Global.Status = "Zoom  " + zoomFactor.ToString( "####%" );

		}

		public void zoomOut() {

			if( zoomFactor > 1 ) {
				zoomFactor -= 1;
			} else {
				zoomFactor /= 2;
			}

			Invalidate();

			Global.Status = "Zoom  " + zoomFactor.ToString( "####%" );

		}

		public void zoomOut( float sx, float sy ) {

			float wx = screenToWorldX( sx );
			float wy = screenToWorldY( sy );

			// This mirrors zoomIn, so 3 goes to 2, then 1, then 0.5, and each halving below 1x
			// keeps the zoom above zero.
			if( zoomFactor > 1 ) {
				zoomFactor -= 1;
			} else {
				zoomFactor /= 2;
			}

			offsetX += screenToWorldX( sx ) - wx;
			offsetY += screenToWorldY( sy ) - wy;

			Invalidate();

			Global.Status = "Zoom  " + zoomFactor.ToString( "####%" );

		}

		public void panView( float deltaX, float deltaY ) {

			offsetX += deltaX;
			offsetY += deltaY;

			Invalidate();

		}

		/// OnPaintBackground - Ignores inbuilt onPaintBackground
		/// method and handles background drawing in OnPaint.
		protected override void OnPaintBackground( PaintEventArgs e ) {
		}

		protected override void OnPaint( PaintEventArgs e ) {

			e.Graphics.Clear( Color.White );

			Image img = Properties.Resources.buildistic;

			int width = ( img.Width * 5 / 4 );
			int height = ( img.Height * 5 / 4 );

			e.Graphics.DrawImage( img, Width / 2 - width / 2, Height / 2 - height / 2, width, height );
			// Each read of the resource makes a new image, so this one is released here.
			img.Dispose();

			// This transform order must match worldToScreenX/Y, and the negative Y scale flips the
			// axis. The logo is drawn before it so it stays fixed on screen.
			e.Graphics.TranslateTransform( Width / 2f, Height / 2f );
			e.Graphics.ScaleTransform( zoomFactor, -zoomFactor );
			e.Graphics.TranslateTransform( offsetX, offsetY );

			// Create R_Tree Rect Object to describe Visible World Area
			// This can be used to easily cull anything outside of it.
			R_Tree.Rect visibleArea = new R_Tree.Rect(

				screenToWorldX( 0 ),
				screenToWorldX( Width ),
				screenToWorldY( 0 ),
				screenToWorldY( Height )

				);

			if( showGrid ) {

				// Controls aspects of the grid
				Pen gridPen = new Pen( Color.LightGray, 1 / zoomFactor );

				// Draw: Vertical Grid Lines
				int firstColumn = (int)( visibleArea.left / 10 ) * 10;
				int lastColumn = (int)( visibleArea.right / 10 ) * 10;

				for( int x = firstColumn; x <= lastColumn; x += 10 ) {
					e.Graphics.DrawLine( gridPen, x, (float)visibleArea.top, x, (float)visibleArea.bottom );
				}

				// Draw: Horizontal Grid Lines
				firstColumn = (int)( visibleArea.top / 10 ) * 10;
				lastColumn = (int)( visibleArea.bottom / 10 ) * 10;

				for( int x = firstColumn; x <= lastColumn; x += 10 ) {
					e.Graphics.DrawLine( gridPen, (float)visibleArea.left, x, (float)visibleArea.right, x );
				}

				gridPen.Dispose();

			}

			if( !this.DesignMode )
				Global.levelEditor.draw( e.Graphics, visibleArea );

		}

		protected override void OnResize( EventArgs e ) {
			base.OnResize( e );
			// Repaint at once, because the layout is centred on the current size.
			Refresh();
		}

		/// <summary>
		/// Falls back to the control centre when the pointer is outside, so keyboard zoom centres
		/// the view.
		/// </summary>
		public PointF mouseLoc {
			get {
				if( mouseHere )
					return new PointF( mouse_lastx, mouse_lasty );
				return new PointF( Width / 2f, Height / 2f );
			}
		}

		private bool[] mouse_buttons = new bool[] { false, false, false };
		private float mouse_lastx, mouse_lasty;
		private bool key_shift;
		public bool[] mouseButtons { get { return mouse_buttons; } }
		public bool shiftPressed { get { return key_shift; } }

		bool mouseHere = false;

		protected override void OnMouseEnter( EventArgs e ) {
			mouseHere = true;
		}

		protected override void OnMouseLeave( EventArgs e ) {
			mouseHere = false;
		}

		protected override void OnMouseDown( MouseEventArgs e ) {
			// Takes focus on click.
			Select();

			// Mono also reports the buttons already held; keep only the one pressed now.
			MouseButtons held = ( mouse_buttons[0] ? MouseButtons.Left : 0 ) | ( mouse_buttons[1] ? MouseButtons.Right : 0 ) | ( mouse_buttons[2] ? MouseButtons.Middle : 0 );
			if( ( e.Button & ~held ) != 0 )
				e = new MouseEventArgs( e.Button & ~held, e.Clicks, e.X, e.Y, e.Delta );

			// Check and Update mouse_buttons array to keep track
			// of which buttons are currently pressed.
			if( e.Button == MouseButtons.Left )
				mouse_buttons[0] = true;

			if( e.Button == MouseButtons.Middle )
				mouse_buttons[2] = true;

			if( e.Button == MouseButtons.Right )
				mouse_buttons[1] = true;

			// Invoke LevelEditor handler for button press
			Global.levelEditor.MousePress( e );

			// Force redraw of the canvas
			Update();

			// Save new mouse position
			mouse_lastx = e.X;
			mouse_lasty = e.Y;
		}

		protected override void OnMouseUp( MouseEventArgs e ) {

			// Mono also reports the buttons still held; keep only the one released now.
			if( ( e.Button & ~Control.MouseButtons ) != 0 )
				e = new MouseEventArgs( e.Button & ~Control.MouseButtons, e.Clicks, e.X, e.Y, e.Delta );

			// Check and Update mouse_buttons array to keep track
			// of which buttons are currently pressed.
			if( e.Button == MouseButtons.Left )
				mouse_buttons[0] = false;

			if( e.Button == MouseButtons.Middle )
				mouse_buttons[2] = false;

			if( e.Button == MouseButtons.Right )
				mouse_buttons[1] = false;

			// Invoke LevelEditor handler for button release.
			Global.levelEditor.MouseRelease( e );

			// Force redraw of the canvas
			Update();
		}

		protected override void OnMouseMove( MouseEventArgs e ) {

			// Skip move events that report an unchanged position.
			if( ( e.X == mouse_lastx ) && ( e.Y == mouse_lasty ) )
				return;

			if( e.Button != MouseButtons.None ) {

				// Pixel deltas are divided by zoom to get world units, and Y is reversed. At zoom
				// 2, moving 20 pixels right gives 10.
				Global.levelEditor.MouseDrag( e, ( e.X - (int)mouse_lastx ) / zoomFactor,
										  ( (int)mouse_lasty - e.Y ) / zoomFactor );

				// Force redraw of the canvas
				Update();

			}

			// Save new mouse position
			mouse_lastx = e.X;
			mouse_lasty = e.Y;
		}

		public void OnKeyDown( KeyEventArgs e ) {

			// Return early so Shift never reaches the Delete check.
			if( e.KeyCode == Keys.ShiftKey ) {
				key_shift = true;
				return;
			}

			if( e.KeyCode == Keys.Delete )
				Global.levelEditor.deleteSelected();

		}

		public void OnKeyUp( KeyEventArgs e ) {

			if( e.KeyCode == Keys.ShiftKey ) {
				key_shift = false;
			}

		}

	}

}
