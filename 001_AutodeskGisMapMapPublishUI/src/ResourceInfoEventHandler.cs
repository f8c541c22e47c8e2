/*
 * Declares the handler signature for events that pass a sender and ResourceInfoEventArgs to
 * subscribers.
 */
using Autodesk.Gis.Map.MapPublish.Imp;

namespace Autodesk.Gis.Map.MapPublish.UI
{
    public delegate void ResourceInfoEventHandler(object sender, ResourceInfoEventArgs e);
}
