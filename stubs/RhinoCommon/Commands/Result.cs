// Stand-in for Rhino's command result.
namespace Rhino.Commands
{
    public enum Result { Success, Cancel, Nothing, Failure }
}
