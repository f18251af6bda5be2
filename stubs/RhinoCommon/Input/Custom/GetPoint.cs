// Stand-in for Rhino's point picker: takes the next Point3d from PickQueue; anything else cancels.
using Rhino.Commands;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
    public enum GetResult { Cancel, Point }

    public class GetPoint
    {
        Result result = Result.Cancel;
        Point3d point = Point3d.Unset;

        public string Prompt { get; private set; }
        public Point3d BasePoint { get; private set; } = Point3d.Unset;
        public Point3d LineStart { get; private set; } = Point3d.Unset;

        public void SetCommandPrompt(string prompt) => Prompt = prompt;

        /// <summary>
        /// Ignores the status-bar flag, which Rhino uses to show distance.
        /// </summary>
        public void SetBasePoint(Point3d basePoint, bool showDistanceInStatusBar) => BasePoint = basePoint;

        public void DrawLineFromPoint(Point3d startPoint, bool showDistanceInStatusBar) => LineStart = startPoint;

        public GetResult Get()
        {
            if (PickQueue.Items.Count > 0 && PickQueue.Items.Peek() is Point3d p)
            {
                PickQueue.Items.Dequeue();
                point = p;
                result = Result.Success;
                return GetResult.Point;
            }
            result = Result.Cancel;
            return GetResult.Cancel;
        }

        public Result CommandResult() => result;

        public Point3d Point() => point;
    }
}
