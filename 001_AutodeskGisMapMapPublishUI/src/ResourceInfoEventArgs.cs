using System;

namespace Autodesk.Gis.Map.MapPublish.Imp
{
    /// <summary>
    /// Details of a change of published resource information, carried to ResourceInfoEventHandler.
    /// </summary>
    public class ResourceInfoEventArgs : EventArgs
    {
    }
}
