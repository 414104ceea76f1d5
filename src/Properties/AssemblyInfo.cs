using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("PerseusLibS.Tests")]
