// Stand-in for SplineMesh's ListChangedEventArgs (the SplineMesh asset; only its ListChange.cs is in src/).
using System;

namespace SplineMesh
{
    public class ListChangedEventArgs<T> : EventArgs
    {
    }
}
