/*
 * Draws a value list as a translucent rounded capsule that holds the nickname, a separator, the
 * name of the first selected item and a down-pointing arrow. Layout runs the base layout and then
 * shifts the right box of each selected item 10 units left. Render draws in the objects channel
 * only and passes other channels to the base. It picks either unlocked colours or greyed locked
 * colours and then hands off to RenderCapsule.
 */
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;

namespace NorraDex.Attribute
{
	public class Ameba_ValueListAttributes : GH_ValueListAttributes
	{
		private static readonly Font labelFont;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Ameba_ValueListAttributes(GH_ValueList ameba_ValueList) : base(ameba_ValueList)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Layout()
		{
			base.Layout();
			foreach (GH_ValueListItem current in base.Owner.SelectedItems)
			{
				RectangleF box = current.BoxRight;
				// Only the position of the box moves and its size stays the same, so the arrow and
				// the right-aligned name in RenderCapsule both shift 10 units left.
				box.Location = new PointF(box.Location.X - 10f, box.Location.Y);
				current.BoxRight = box;
			}
			base.Bounds = new RectangleF(base.Bounds.X, base.Bounds.Y, base.Bounds.Width, base.Bounds.Height);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
		{
			if (channel != GH_CanvasChannel.Objects)
			{
				base.Render(canvas, graphics, channel);
				return;
			}
			RectangleF renderBox = base.Bounds;
			// The drawn box grows 10 units on both the left and the right, so bounds 100 wide
			// render 120 wide, while the bounds themselves stay unchanged.
			renderBox.Inflate(10f, 0f);
			GraphicsPath path = GH_CapsuleRenderEngine.CreateRoundedRectangle(renderBox, 4f);
			if (!base.Owner.Locked)
			{
				RenderCapsule(graphics, path, renderBox, Color.FromArgb(50, 50, 50), Color.FromArgb(140, 90, 90, 100), Color.FromArgb(100, 90, 90, 100), Color.FromArgb(120, 0, 0, 0), Color.Black);
				path.Dispose();
				return;
			}
			// The locked colours grey out the grip, the arrow and the text, and afterwards an
			// extra translucent grey fill goes over the capsule.
			RenderCapsule(graphics, path, renderBox, Color.FromArgb(90, 90, 90), Color.FromArgb(100, 0, 0, 0), Color.FromArgb(80, 0, 0, 0), Color.FromArgb(90, 90, 90), Color.FromArgb(90, 90, 90));
			Brush brush = new SolidBrush(Color.FromArgb(60, 90, 90, 90));
			graphics.FillPath(brush, path);
			brush.Dispose();
			path.Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RenderCapsule(Graphics graphics, GraphicsPath path, RectangleF box, Color gripColour, Color selectedColour, Color unselectedColour, Color arrowColour, Color textColour)
		{
			GraphicsPath capsule = new GraphicsPath();
			// The grip ellipse is added to a copy of the capsule path, so the caller's path stays
			// a plain outline for the border drawn below.
			capsule.AddPath(path, connect: true);
			RectangleF rectF = DrawGripCircle(graphics, base.OutputGrip, gripColour);
			capsule.AddEllipse(rectF);
			Brush brush = new SolidBrush(base.Selected ? selectedColour : unselectedColour);
			graphics.FillPath(brush, capsule);
			brush.Dispose();
			capsule.Dispose();
			Pen p = new Pen(Color.FromArgb(120, 120, 120));
			int stringWidth = GH_FontServer.StringWidth(base.Owner.NickName, labelFont);
			// The separator sits 3 units past the width of the nickname, measured with the same
			// font that draws it.
			PointF startPoint = new PointF(box.Location.X + 3f + stringWidth, box.Location.Y);
			PointF endPoint = new PointF(box.Location.X + 3f + stringWidth, box.Location.Y + box.Height);
			graphics.DrawLine(p, startPoint, endPoint);
			p.Color = Color.FromArgb(90, 90, 90);
			graphics.DrawPath(p, path);
			p.Dispose();
			RectangleF boxRight = base.Owner.FirstSelectedItem.BoxRight;
			Brush textBrush = new SolidBrush(textColour);
			// This right-aligns the selected name so that it ends at the left edge of BoxRight.
			PointF pointF = new PointF(boxRight.Location.X - GH_FontServer.StringWidth(base.Owner.FirstSelectedItem.Name, labelFont), startPoint.Y + labelFont.Height / 4);
			graphics.DrawString(base.Owner.FirstSelectedItem.Name, labelFont, textBrush, pointF);
			PointF stringPoint = new PointF(box.Location.X + 3f, box.Location.Y + labelFont.Height / 4);
			graphics.DrawString(base.Owner.NickName, labelFont, textBrush, stringPoint);
			textBrush.Dispose();
			// The downward triangle is inset 5 units inside BoxRight: its top corners sit 5 below
			// the top edge, and its tip sits at the horizontal middle, 5 above the bottom.
			PointF[] trianlePoints = new PointF[3]
			{
				new PointF(boxRight.X + 5f, boxRight.Y + 5f),
				new PointF(boxRight.Left + boxRight.Width - 5f, boxRight.Top + 5f),
				new PointF(boxRight.Left + boxRight.Width / 2f, boxRight.Bottom - 5f)
			};
			Brush arrowBrush = new SolidBrush(arrowColour);
			graphics.FillPolygon(arrowBrush, trianlePoints);
			arrowBrush.Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private RectangleF DrawGripCircle(Graphics graphics, PointF center, Color colour)
		{
			int radius = 4;
			Pen pen = new Pen(colour, 1.5f);
			RectangleF rectangle = new RectangleF(center.X - radius, center.Y - radius, 2 * radius, 2 * radius);
			graphics.DrawEllipse(pen, rectangle);
			pen.Dispose();
			return rectangle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static Ameba_ValueListAttributes()
		{
			labelFont = new Font(Strings.StringTable.GetString(20470), 8f / Ameba_ComponentAttributes.GetScale());
		}
	}
}
