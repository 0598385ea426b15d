/*
 * Abstract read-only handles. MenuReference and BucketReference pair an object ID with a link or
 * anchor number, while ButtonInfo and LinkInfo expose only a numeric id. Subclasses supply every
 * value.
 */
namespace Braveren.TaltaNia
{
    public abstract class MenuReference
    {
        //
        // Public abstraction
        //
        public abstract ID ObjectId { get; }

        public abstract uint LinkId { get; }
    }


    public abstract class BucketReference
    {
        //
        // Public abstraction
        //
        public abstract ID ObjectId { get; }

        public abstract uint AnchorId { get; }
    }

    public abstract class ButtonInfo
    {
        //
        // Public abstraction
        //
        public abstract uint ButtonId { get; }
    }

    public abstract class LinkInfo
    {
        //
        // Public abstraction
        //
        public abstract uint LinkId { get; }
    }
}
