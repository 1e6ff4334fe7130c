/*
 * An empty abstract base class with no members of its own.
 */
using Dahomey.Json.Attributes;
using Welrodex.Model;

namespace Welrodex.App.Model
{
    public abstract class GroupTask
    {
    }
}
