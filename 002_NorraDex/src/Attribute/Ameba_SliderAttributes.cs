/*
 * Draws a number slider as a translucent rounded capsule, with the nickname on the left and an
 * integer slider on the right. Layout computes the name and slider rectangles and restyles the
 * owner's slider so that it draws without its own border, shadows or background. Render reads
 * those rectangles, so Layout must run before Render. Both methods share one font, scaled by
 * Ameba_ComponentAttributes.GetScale.
 */
using Grasshopper.GUI.Base;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Special;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
namespace NorraDex.Attribute
{
	public class Ameba_SliderAttributes : GH_NumberSliderAttributes
	{
		/// <summary>
		/// Set by Layout and read by Render, and empty until the first layout.
		/// </summary>
		private RectangleF nameBounds;

		private RectangleF sliderBounds;

		private static readonly Font labelFont;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Ameba_SliderAttributes(GH_NumberSlider ameba_Slider) : base(ameba_Slider)
		{
			nameBounds = RectangleF.Empty;
			sliderBounds = RectangleF.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Layout()
		{
			SizeF size = GH_FontServer.MeasureString(base.Owner.ImpliedNickName, labelFont);
			// The name width is the text width plus 10, but never less than the minimum height.
			// For example, a text width of 40 gives 50 when the minimum height is under 50.
			size.Width = Math.Max(size.Width + 10f, base.MinimumSize.Height);
			// The current width is kept unless the name width plus 200 units for the slider is
			// wider, so a name width of 50 makes the component at least 250 wide.
			RectangleF recFull = new RectangleF(base.Pivot.X, base.Pivot.Y, Math.Max(base.Bounds.Width, size.Width + 200f), base.MinimumSize.Height);
			base.Bounds = recFull;
			base.Bounds = GH_Convert.ToRectangle(base.Bounds);
			recFull = new RectangleF(base.Pivot.X, base.Pivot.Y, size.Width, base.MinimumSize.Height);
			nameBounds = GH_Convert.ToRectangle(recFull);
			// The slider fills the rest of the row, from the right edge of the name to the rounded
			// right edge of the whole bounds.
			sliderBounds = RectangleF.FromLTRB(nameBounds.Right, nameBounds.Top, Convert.ToInt32(base.Bounds.Right), nameBounds.Bottom);
			base.Owner.Slider.DrawControlBorder = false;
			base.Owner.Slider.DrawControlShadows = false;
			base.Owner.Slider.DrawControlBackground = false;
			// This is set on every layout, so the slider goes back to integer accuracy whenever
			// the component lays out.
			base.Owner.Slider.Type = GH_SliderAccuracy.Integer;
			base.Owner.Slider.RailFullColour = Color.FromArgb(100, 0, 0, 0);
			base.Owner.Slider.RailDarkColour = Color.Transparent;
			base.Owner.Slider.RailBrightColour = Color.Transparent;
			base.Owner.Slider.ControlShadowColour = Color.Transparent;
			base.Owner.Slider.ControlBackColour = Color.Transparent;
			base.Owner.Slider.ControlEdgeColour = Color.Transparent;
			base.Owner.Slider.RailEmptyColour = Color.Transparent;
			base.Owner.Slider.Font = labelFont;
			base.Owner.Slider.TextColour = ((!base.Owner.Locked) ? Color.White : Color.FromArgb(90, 90, 90));
			base.Owner.Slider.TickDisplay = GH_SliderTickDisplay.None;
			base.Owner.Slider.RailDisplay = GH_SliderRailDisplay.BarMid;
			base.Owner.Slider.Padding = new Padding(6, 2, 6, 1);
			base.Owner.Slider.Bounds = GH_Convert.ToRectangle(sliderBounds);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
		{
			if (channel != GH_CanvasChannel.Objects)
			{
				return;
			}
			string displayName = base.Owner.ImpliedNickName;
			RectangleF bounds = base.Bounds;
			base.Bounds = bounds;
			if (canvas.Viewport.IsVisible(ref bounds, 10f))
			{
				GraphicsPath path = new GraphicsPath();
				Brush brush = new SolidBrush((!base.Selected) ? Color.FromArgb(100, 90, 90, 100) : Color.FromArgb(140, 90, 90, 100));
				RectangleF dummy = RectangleF.Union(nameBounds, sliderBounds);
				// The capsule reaches 10 units past the right edge of the slider area.
				dummy.Width += 10f;
				Pen pen = new Pen(Color.FromArgb(50, 50, 50));
				Pen separatorPen = new Pen(Color.FromArgb(120, 120, 120));
				PointF startPoint = new PointF(nameBounds.X + 3f + nameBounds.Width, nameBounds.Location.Y);
				PointF endPoint = new PointF(nameBounds.X + 3f + nameBounds.Width, nameBounds.Location.Y + nameBounds.Height);
				// The line is drawn before the fill, so the translucent capsule paints over this
				// separator, which sits 3 units right of the name area.
				graphics.DrawLine(separatorPen, startPoint, endPoint);
				GraphicsPath capsule = GH_CapsuleRenderEngine.CreateRoundedRectangle(dummy, 4f);
				path.AddPath(capsule, connect: true);
				// The grip ring is drawn here, and its 8-unit square is also added to the fill
				// path so that it is filled together with the capsule.
				path.AddEllipse(DrawGripCircle(graphics, base.OutputGrip, Color.FromArgb(50, 50, 50)));
				graphics.FillPath(brush, path);
				graphics.DrawPath(pen, capsule);
				// The name goes over the fill, so the translucent capsule does not dim it.
				graphics.DrawString(displayName, labelFont, Brushes.Black, new PointF(nameBounds.Location.X + 5f, nameBounds.Location.Y + 3f));
				if (base.Owner.Locked)
				{
					Brush lockedBrush = new SolidBrush(Color.FromArgb(80, 90, 90, 90));
					graphics.FillPath(lockedBrush, capsule);
					lockedBrush.Dispose();
				}
				brush.Dispose();
				pen.Dispose();
				separatorPen.Dispose();
				capsule.Dispose();
				path.Dispose();
				// The slider's own text and rail are drawn only while the canvas low zoom fade is
				// above zero.
				if (GH_Canvas.ZoomFadeLow > 0)
				{
					base.Owner.Slider.Render(graphics);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private RectangleF DrawGripCircle(Graphics graphics, PointF center, Color colour)
		{
			// The method returns the ring's bounding square. For example, a grip at (100, 50)
			// gives a square at (96, 46) that is 8 by 8.
			int radius = 4;
			Pen pen = new Pen(colour, 1.5f);
			RectangleF rectangle = new RectangleF(center.X - radius, center.Y - radius, 2 * radius, 2 * radius);
			graphics.DrawEllipse(pen, rectangle);
			pen.Dispose();
			return rectangle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static Ameba_SliderAttributes()
		{
			// The font size of 8 is divided by the shared scale factor, so a scale of 2 gives a
			// size of 4.
			labelFont = new Font(Strings.StringTable.GetString(20470), 8f / Ameba_ComponentAttributes.GetScale());
		}
	}
}
