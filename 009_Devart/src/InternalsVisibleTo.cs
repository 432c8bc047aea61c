using System.Runtime.CompilerServices;

// The tests reach the package's command table and panes, which are internal.
[assembly: InternalsVisibleTo("Tests")]
