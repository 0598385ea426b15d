namespace Braveren.TaltaNia
{

    /// <summary>
    /// @ingroup PublicInterfaces
    /// </summary>
    public interface IProgram : IObjectSnapshot, IQueryInterface
    {
        /*
         Into which bucket does this program start playing. This affects behaviour a lot, as if 
         the bucket is an interactive bucket, the buckets are expected to be navigated manually. 
         Exception: the author must indicate somewhere that the navigation is started
         from the start bucket. Point out that as IProject doesn't know anything about this bucket when
         compiling the project, the bucket reference must point to a slide layout. This also affects
         the "return" settings.
        */
        BucketReference Start
        {
            // The start bucket must reference a slide layout, since the project does not know this
            // bucket at compile time.
            get;
        }

        /*
            Where does the program end. This indicates whether the end is always reached by
            pressing 'next', or if the end can be overruned -- i.e. if it can happen that pressing next
            while playing the last object has no effect, or if it can happen that the last object is
            being reached and then the playback is continued outside of the program (i.e. crossfaded
            to the next program or even the remaining of the project). Also indicates whether the end point
            is a slide layout.
        */
        BucketReference End
        {
            // Also tells whether next can run past the last object into the following program.
            get;
        }
    }
}
