/*
 * Draws a Grasshopper component as a narrow vertical box with its nickname written sideways, port
 * circles on both sides and labelled parameter slots. Layout runs first: it sizes the central box
 * from the parameter counts and the nickname width, places every input slot to its left and every
 * output slot to its right, and then grows Bounds to enclose them all. Render then reads those
 * stored rectangles, drawing the filled outline and ports through DrawPorts and OnPortBounds and
 * the rotated nickname through DrawString. Three static fonts, built once in the static
 * constructor and scaled by GetScale, are shared by both measuring and drawing.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;

using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace NorraDex.Attribute
{
    //============Ameba component attribute============
    public class Ameba_ComponentAttributes : GH_ComponentAttributes
    {
        //This is the attribute class for Ameba component

        //static font
        static readonly Font ComponentParameterFont;
        /// <summary>
        /// Smaller font for the owner's Message text, which is drawn above the component.
        /// </summary>
        static readonly Font ComponentMessageFont;
        /// <summary>
        /// Bold font used both to measure the nickname when sizing the box and to draw that
        /// nickname sideways, so the measured and drawn widths match.
        /// </summary>
        static readonly Font transFont;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Ameba_ComponentAttributes(Ameba_Component owner) : base(owner) { }

        /// <summary>
        /// Ratio of the Grasshopper standard font height to 14; a 14-pixel standard font gives 1, a
        /// 28-pixel one gives 2. The static constructor divides font sizes by this value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float GetScale()
        {
            //get the scale for the text and component to display acceptable in Grasshpper Canvas
            return GH_FontServer.Standard.Height / 14f;
        }

        /// <summary>
        /// The order matters: both parameter layouts need the central box in m_innerBounds, and
        /// LayoutBounds unions the parameters' Bounds, so it must run after they are placed. The 8
        /// passed as blankSpaces widens each slot away from the box.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Layout()
        {
            m_innerBounds = LayoutComponentBox(base.Owner);
            float blankSpaces = 8;
            AmebaLayoutInputParams(base.Owner, m_innerBounds, blankSpaces);
            AmebaLayoutOutputParams(base.Owner, m_innerBounds, blankSpaces);
            Bounds = LayoutBounds(base.Owner, m_innerBounds);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RectangleF LayoutComponentBox(IGH_Component owner)
        {
            // Each parameter row gets 20 pixels on the taller side, with 24 as the floor; for 3
            // inputs and 1 output the box is 60 high. The width stays 24.
            int height = System.Math.Max(owner.Params.Input.Count, owner.Params.Output.Count) * 20;
            height = System.Math.Max(height, 24);
            int width = 24;
            //the magic number here is the length of box
            if (!GH_Attributes<IGH_Component>.IsIconMode(owner.IconDisplayMode))
            {
                // Outside icon mode the nickname is drawn rotated, so the box must be at least as
                // tall as the nickname is wide plus 6; an 80-pixel nickname turns the 60 above
                // into 86.
                height = System.Math.Max(height, GH_Convert.ToSize(GH_FontServer.MeasureString(owner.NickName, transFont)).Width + 6);
            }
            // Centres the box on the pivot, then converts it to an integer Rectangle before it is
            // returned as RectangleF.
            return GH_Convert.ToRectangle(new RectangleF(owner.Attributes.Pivot.X - 0.5f * width, owner.Attributes.Pivot.Y - 0.5f * height, width, height));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RectangleF LayoutBounds(IGH_Component owner, RectangleF bounds)
        {
            //WARNING: THIS CAN COME IN PLAY WHILE CHANGING SIZE OF PARAMS BOXES
            foreach (IGH_Param param in owner.Params)
            {
                // Starts from the central box and adds each parameter's already laid out Bounds,
                // so the result covers the box and every slot.
                bounds = RectangleF.Union(bounds, param.Attributes.Bounds);
            }
            // Pads the union by 11 pixels on each side and 2 above and below, which leaves room
            // for the port circles drawn at the grips.
            bounds.Inflate(11f, 2f);
            return bounds;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AmebaLayoutInputParams(IGH_Component owner, RectangleF componentBox, float blankSpaces)
        {
            //blanSpaces = how much space to add between text (p.Nickname) and input parameter
            if (owner.Params.Input.Count == 0)
            {
                return;
            }
            // The slot width is taken from the widest input nickname in the parameter font, so all
            // input slots share one width.
            int inputTextLength = 0;
            foreach (IGH_Param param in owner.Params.Input)
            {
                inputTextLength = System.Math.Max(inputTextLength, GH_FontServer.StringWidth(param.NickName, ComponentParameterFont));
            }
            //magic number, 6 = length of the input box for text
            //12 = width minimum to draw box and input params
            inputTextLength = System.Math.Max(inputTextLength + 6, 12);
            // how much input parameters vertically
            float verticalSpaceBetweenInput = componentBox.Height / owner.Params.Input.Count;
            // loop through all input parameters and set their proper position around the component
            for (int i = 0; i <= owner.Params.Input.Count - 1; i++)
            {
                // The slots split the box height evenly: with a 60-high box and 3 inputs each slot
                // is 20 high and starts at Y, Y+20 and Y+40.
                IGH_Param param = owner.Params.Input[i];
                if (param.Attributes == null)
                {
                    // Parameters without attributes get linked ones parented to the owner's
                    // attributes before Bounds and Pivot are assigned.
                    param.Attributes = new GH_LinkedParamAttributes(param, owner.Attributes);
                }
                // Example: a widest nickname of 20 gives a slot width of 26; with the box at X=100
                // the slot starts at 74.
                float X = componentBox.X - inputTextLength;
                float Y = componentBox.Y + i * verticalSpaceBetweenInput;
                float height = verticalSpaceBetweenInput;
                // Location of the pill left hand side 
                PointF location = new RectangleF(X, Y, inputTextLength - 3, height).Location;
                //draw input pill, it's not actually location, just an offset
                param.Attributes.Bounds = new RectangleF(location.X - blankSpaces, location.Y, inputTextLength - 3 + blankSpaces, height);
                // The pivot is the centre of the inputTextLength-wide slot, not of the widened Bounds.
                param.Attributes.Pivot = new PointF(X + inputTextLength * 0.5f, Y + verticalSpaceBetweenInput * 0.5f);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AmebaLayoutOutputParams(IGH_Component owner, RectangleF componentBox, float blankSpaces)
        {
            //blanSpaces = how much space to add between pill and output parameter
            if (!owner.Params.Output.Any())
            {
                return;
            }
            // Mirrors the input layout, using the widest output nickname to give all output slots
            // one shared width.
            int outputTextLength = 0;
            foreach (IGH_Param output in owner.Params.Output)
            {
                outputTextLength = System.Math.Max(outputTextLength, GH_FontServer.StringWidth(output.NickName, ComponentParameterFont));
            }
            //magic number, 6 = length of the input box for text
            //12 = width minimum to draw box and input params
            outputTextLength = System.Math.Max(outputTextLength + 6, 12);
            // how much input parameters vertically
            float verticalSpaceBetweenOutput = componentBox.Height / owner.Params.Output.Count;
            // loop through all input parameters and set their proper position around the component
            for (int indexOutput = 0; indexOutput <= owner.Params.Output.Count - 1; indexOutput++)
            {
                IGH_Param outputParams = owner.Params.Output[indexOutput];
                if (outputParams.Attributes == null)
                {
                    outputParams.Attributes = new GH_LinkedParamAttributes(outputParams, owner.Attributes);
                }
                // Output slots begin 3 pixels right of the box and extend rightwards by the slot
                // width plus blankSpaces, so the extra space is on the outer side.
                float X = componentBox.Right + 3f;
                float Y = componentBox.Y + indexOutput * verticalSpaceBetweenOutput;
                float Z = outputTextLength;
                float param_z = verticalSpaceBetweenOutput;
                // Location of the pill left hand side 
                PointF location = new RectangleF(X, Y, Z, param_z).Location;
                //draw input pill, it's not actually location, just an offset
                outputParams.Attributes.Bounds = new RectangleF(location, new SizeF(Z + blankSpaces, param_z));
                // The pivot sits at the centre of the slot width, ignoring the blankSpaces
                // extension, just as for inputs.
                outputParams.Attributes.Pivot = new PointF(X + outputTextLength * 0.5f, Y + verticalSpaceBetweenOutput * 0.5f);
            }
        }

        /// <summary>
        /// Only the Objects channel is custom drawn; every other channel, such as wires, is handed
        /// to the base class. The rounded path around Bounds is shared by the fill, the outline and
        /// the locked overlay, and is disposed at the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            if (channel != GH_CanvasChannel.Objects)
            {
                // Returning here keeps the custom drawing below from running once per channel.
                base.Render(canvas, graphics, channel);
                return;
            }
            GraphicsPath graphicsPath = GH_CapsuleRenderEngine.CreateRoundedRectangle(Bounds, 5f);
            if (!base.Owner.Locked)
            {
                //unlocked component, drawn proper Ameba color
                DrawPorts(
                graphics, graphicsPath, Color.OrangeRed, Color.FromArgb(50, 50, 50), Color.FromArgb(140, 90, 90, 100), Color.FromArgb(100, 90, 90, 100),
                Color.DarkOrange, Color.Red, Color.FromArgb(90, 90, 90), Brushes.Black, Brushes.Black);
                if (IsIconMode(base.Owner.IconDisplayMode))
                {
                    //unlocked figure 64*64
                    Bitmap image = (base.Owner as Ameba_Component).Icon_64x64 ?? base.Owner.Icon_24x24;
                    // The 64x64 icon, or the 24x24 one when it is null, is scaled into a 24x24
                    // square centred on the pivot.
                    graphics.DrawImage(image, new RectangleF(new PointF(Pivot.X - 12f, Pivot.Y - 12f), new Size(24, 24)));
                }
                else
                {
                    Brush brush;
                    // A translucent black fill marks the central box behind the nickname.
                    brush = new SolidBrush(Color.FromArgb(60, 0, 0, 0));
                    GraphicsPath innerPath = GH_CapsuleRenderEngine.CreateRoundedRectangle(m_innerBounds, 3f);
                    graphics.FillPath(brush, innerPath);
                    innerPath.Dispose();
                    brush.Dispose();
                    StringFormat middleMiddle = GH_TextRenderingConstants.CenterCenter;
                    Font fontToUse = transFont;
                    int StringLength = GH_FontServer.StringWidth(base.Owner.NickName, fontToUse);
                    // magic number : blank space around ameba
                    // maginc number : what's the left over when print on a Ameba
                    float offset_left = StringLength + (m_innerBounds.Height - StringLength) / 2;
                    // Moving left by half the font height centres the rotated line across the
                    // 24-pixel box width.
                    PointF point = new PointF(m_innerBounds.Location.X + m_innerBounds.Width / 2 - fontToUse.Height / 2
                        , m_innerBounds.Location.Y + offset_left);
                    DrawString(graphics, base.Owner.NickName, fontToUse, Brushes.White, point, middleMiddle, 0 - 90.0f);
                }
            }
            else
            {
                //locked component display gray
                DrawPorts(
                graphics, graphicsPath, Color.FromArgb(90, 90, 90), Color.FromArgb(90, 90, 90), Color.FromArgb(100, 0, 0, 0),
                Color.FromArgb(80, 0, 0, 0), Color.FromArgb(90, 90, 90), Color.FromArgb(90, 90, 90), Color.FromArgb(90, 90, 90),
                Brushes.Gray, Brushes.Gray);
                //locked icon 24*24
                Bitmap image = base.Owner.Icon_24x24_Locked;
                // The locked icon is centred on the pivot at its own size, using integer halves of
                // its width and height.
                graphics.DrawImage(image, new PointF(Pivot.X - image.Width / 2, Pivot.Y - image.Height / 2));
                Brush brush;
                brush = new SolidBrush(Color.FromArgb(60, 90, 90, 90));
                // A translucent gray fill is laid over the whole shape, including the locked icon,
                // to dim it.
                graphics.FillPath(brush, graphicsPath);
                brush.Dispose();
            }
            if (base.Owner.Hidden)
            {
                //draw a slash on the component if parameter Hidden was set true
                PointF left1 = new PointF(m_innerBounds.X, m_innerBounds.Top + m_innerBounds.Height / 4f);
                // The four lines are horizontal, at 1/4, 5/12, 7/12 and 3/4 of the box height; for
                // a 60-high box that is 15, 25, 35 and 45 below the top.
                PointF right1 = new PointF(m_innerBounds.X + m_innerBounds.Width, m_innerBounds.Top + m_innerBounds.Height / 4f);
                PointF left2 = new PointF(m_innerBounds.X, m_innerBounds.Top + m_innerBounds.Height * 5f / 12f);
                PointF right2 = new PointF(m_innerBounds.X + m_innerBounds.Width, m_innerBounds.Top + m_innerBounds.Height * 5f / 12f);
                PointF left3 = new PointF(m_innerBounds.X, m_innerBounds.Top + m_innerBounds.Height * 7f / 12f);
                PointF right3 = new PointF(m_innerBounds.X + m_innerBounds.Width, m_innerBounds.Top + m_innerBounds.Height * 7f / 12f);
                PointF left4 = new PointF(m_innerBounds.X, m_innerBounds.Top + m_innerBounds.Height * 3f / 4f);
                PointF right4 = new PointF(m_innerBounds.X + m_innerBounds.Width, m_innerBounds.Top + m_innerBounds.Height * 3f / 4f);
                Pen pen = new Pen(Color.FromArgb(120, 0, 0, 0));
                graphics.DrawLine(pen, left1, right1);
                graphics.DrawLine(pen, left2, right2);
                graphics.DrawLine(pen, left3, right3);
                graphics.DrawLine(pen, left4, right4);
                pen.Dispose();
            }
            graphicsPath.Dispose();
        }

        /// <summary>
        /// Rotates the drawing around the given point only for this one call. The transform read
        /// from Graphics is a copy, so the saved copy can restore the state and both copies are
        /// disposed here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawString(Graphics graphics, string s, Font font, Brush brush, PointF point, StringFormat format, float angle)
        {
            //call internal function to draw text
            graphics.TextRenderingHint = GH_TextRenderingConstants.GH_SmoothText;
            Matrix transform = graphics.Transform;
            Matrix matrix = graphics.Transform;
            // Rotating about the point itself keeps the text anchored there; Render passes -90 so
            // the text reads bottom to top.
            matrix.RotateAt(angle, point);
            graphics.Transform = matrix;
            graphics.DrawString(s, font, brush, point);
            graphics.Transform = transform;
            matrix.Dispose();
            transform.Dispose();
        }
        /// <summary>
        /// Paints in three passes: the body plus every port circle filled as one path, then the
        /// body outline coloured by runtime message level, then the parameter nicknames and any
        /// message text. The colour arguments let Render reuse it for the normal and the locked
        /// look.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawPorts(Graphics graphics, GraphicsPath componentPath, Color portIn_Normal, Color portIn_Fatal, Color boltSelect, Color boltUnSelect,
            Color msgWarning, Color msgError, Color msgNormal, Brush textBrush, Brush messageBrush)
        {
            GraphicsPath graphicsPath = new GraphicsPath();
            // The component outline and the port ellipses go into one path so that a single fill
            // covers both, using the selected or unselected colour.
            graphicsPath.AddPath(componentPath, connect: true);
            foreach (IGH_Param input in base.Owner.Params.Input)
            {
                RectangleF portBounds = RectangleF.Empty;
                // portIn_Normal is used only for an input with no sources, no volatile data and
                // not optional; every other input gets portIn_Fatal.
                if (input.SourceCount == 0 && !input.Optional && input.VolatileDataCount == 0)
                {
                    portBounds = OnPortBounds(graphics, 1f, input.Attributes.InputGrip, portIn_Normal);
                    // OnPortBounds returns an 8x8 square; growing it by 0.5 on each side makes the
                    // filled disc 9x9, overlapping the 1.5-wide ring.
                    portBounds.Inflate(0.5f, 0.5f);
                }
                else
                {
                    portBounds = OnPortBounds(graphics, 1f, input.Attributes.InputGrip, portIn_Fatal);
                    portBounds.Inflate(0.5f, 0.5f);
                }
                graphicsPath.AddEllipse(portBounds);
            }
            foreach (IGH_Param output in base.Owner.Params.Output)
            {
                RectangleF portBounds = RectangleF.Empty;
                // Outputs have no condition and always use portIn_Fatal.
                portBounds = OnPortBounds(graphics, 1f, output.Attributes.OutputGrip, portIn_Fatal);
                portBounds.Inflate(0.5f, 0.5f);
                graphicsPath.AddEllipse(portBounds);
            }
            if (Selected)
            {
                SolidBrush solidBrush = new SolidBrush(boltSelect);
                graphics.FillPath(solidBrush, graphicsPath);
                solidBrush.Dispose();
            }
            else
            {
                SolidBrush solidBrush = new SolidBrush(boltUnSelect);
                graphics.FillPath(solidBrush, graphicsPath);
                solidBrush.Dispose();
            }
            graphicsPath.Dispose();
            // Error takes precedence over Warning; any other level gets msgNormal for the outline.
            if (base.Owner.RuntimeMessageLevel == GH_RuntimeMessageLevel.Error)
            {
                Pen pen = new Pen(msgError);
                graphics.DrawPath(pen, componentPath);
                pen.Dispose();
            }
            else if (base.Owner.RuntimeMessageLevel == GH_RuntimeMessageLevel.Warning)
            {
                Pen pen = new Pen(msgWarning);
                graphics.DrawPath(pen, componentPath);
                pen.Dispose();
            }
            else
            {
                //normal situtation print msgNormal
                Pen pen = new Pen(msgNormal);
                graphics.DrawPath(pen, componentPath);
                pen.Dispose();
            }
            Font fontToUse = ComponentParameterFont;
            float textHorizontalMargins = 5f;
            foreach (IGH_Param input in base.Owner.Params.Input)
            {
                StringFormat format = new StringFormat
                {
                    Alignment = StringAlignment.Near,
                    LineAlignment = StringAlignment.Center
                };
                RectangleF bounds = input.Attributes.Bounds;
                // Input labels are left aligned and shifted 5 pixels right of the slot's left
                // edge, past the blankSpaces margin on the outer side.
                bounds.Width -= textHorizontalMargins;
                bounds.X += textHorizontalMargins;
                graphics.DrawString(input.NickName, fontToUse, textBrush, bounds, format);
                format.Dispose();
            }
            foreach (IGH_Param output in base.Owner.Params.Output)
            {
                StringFormat format = new StringFormat
                {
                    Alignment = StringAlignment.Far,
                    LineAlignment = StringAlignment.Center
                };
                RectangleF bounds = output.Attributes.Bounds;
                // Output labels are right aligned, and trimming the width pulls their right edge 5
                // pixels in from the slot's end.
                bounds.Width -= textHorizontalMargins;
                graphics.DrawString(output.NickName, fontToUse, textBrush, bounds, format);
                format.Dispose();
            }
            string GH_MessageText = base.Owner.Message;
            if (GH_MessageText != null)
            {
                Font fontToUse_message = ComponentMessageFont;
                // The text sits just above Bounds, raised by one font height per line; two lines
                // in a 7-pixel font start 14 pixels above the top.
                float messageTextHeight = GH_MessageText.Split('\n').Length * fontToUse_message.Height;
                PointF pointF = new PointF(Bounds.Location.X, Bounds.Location.Y - messageTextHeight);
                graphics.DrawString(GH_MessageText, fontToUse_message, messageBrush, pointF);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private RectangleF OnPortBounds(Graphics graphics, float GH_ComponentDocMissing, PointF location, Color color)
        {
            // Draws a 1.5-wide circle outline of radius 4 around the grip and returns its square;
            // a grip at (50,30) gives the square (46,26,8,8).
            int integral_size = 4;//overall size of the circle
            Pen pen = new Pen(color, 1.5f);
            RectangleF rectangleF = new RectangleF(location.X - integral_size, location.Y - integral_size, integral_size * 2, integral_size * 2);
            graphics.DrawEllipse(pen, rectangleF);
            pen.Dispose();
            return rectangleF;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // Mouse handling is left entirely to the base component attributes.
            return base.RespondToMouseDown(sender, e);
        }
        /// <summary>
        /// Runs once before first use of the class, so Layout and Render can rely on the fonts
        /// existing. All three use the family name read from the string table; sizes 8, 6 and 8
        /// bold are divided by GetScale, so a standard font height of 28 halves them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Ameba_ComponentAttributes()
        {
            //static method to create the fonts
            ComponentParameterFont = new Font(Strings.StringTable.Get(20470), 8f / GetScale());
            ComponentMessageFont = new Font(Strings.StringTable.Get(20470), 6f / GetScale());
            transFont = new Font(Strings.StringTable.Get(20470), 8f / GetScale(), FontStyle.Bold);
        }
    }
}
