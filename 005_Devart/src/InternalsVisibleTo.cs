using System.Runtime.CompilerServices;

// The tests (tests/Tests.csproj) call the structure parsers and builders, which are internal,
// directly: structure comparison is behind the trial gate in the running program.
[assembly: InternalsVisibleTo("Tests")]
