using System.Runtime.CompilerServices;

// The tests make the disc device through its detector, as the device manager does.
[assembly: InternalsVisibleTo("Tests")]
