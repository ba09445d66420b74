using System.Runtime.CompilerServices;

// The tests reach the internal logic under the controls (such as the remote server's render requests).
[assembly: InternalsVisibleTo("NORVOLOR.Controls.Tests")]
