// The start and the tests drive the stand-in's player loop and build settings.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Start")]
[assembly: InternalsVisibleTo("Tests")]
