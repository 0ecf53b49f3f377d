using System.Runtime.CompilerServices;

// The tests reach the internal controllers and models the add-in's own code calls.
[assembly: InternalsVisibleTo("Dock.Tests")]
