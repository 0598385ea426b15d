using System.Runtime.CompilerServices;

// The tests check the job processor's rules on its internal types.
[assembly: InternalsVisibleTo("Tests")]
