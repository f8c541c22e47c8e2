using System;

namespace Autodesk.Gis.Map
{
	/// <summary>
	/// What a data-name tree lists; the bits are OR-ed and passed on as an int.
	/// </summary>
	[Flags]
	public enum DataNameOptions
	{
		keFeatureSources = 0x01,
		keSchemas = 0x02,
		keFeatureClasses = 0x04,
		keExtensions = 0x08,
		keNamedViews = 0x10,
		keDataTables = 0x20
	};
}
