/*
 * Declares a delegate type that lets callers supply their own rule for measuring how wide one
 * combo box item is.
 */
using System;
using OSGeo.FDO.Connections;
using OSGeo.FDO.Connections.Capabilities;
using OSGeo.FDO.Commands;
using OSGeo.FDO.Commands.Feature;
using OSGeo.FDO.Expression;
using OSGeo.FDO.Commands.Schema;
using OSGeo.FDO.Filter;
using OSGeo.FDO.Commands.SQL;
using OSGeo.FDO.Common;
using OSGeo.FDO.Schema;
using OSGeo.FDO.Geometry;
using OSGeo.FDO.ClientServices;
using System.Xml.Serialization;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.Gis.GeoSpatialPlatform.UI
{
    /// <summary>
    /// A matching method receives a Graphics surface to measure with, the combo box, and the item's
    /// index, and returns that item's width as an Int32.
    /// </summary>
    public delegate Int32 ComboBoxItemWidthComputer(
      Graphics gr,
      System.Windows.Forms.ComboBox cbThis,
      Int32 iItem);
};
