namespace Autodesk.AutoCAD.Underlay
{
    /// <summary>
    /// The value the attach jig asks for on its next drag.
    /// </summary>
    internal enum PromptTypeOptions
    {
        InsertionPoint,
        ScaleFactor,
        RotationFactor
    }
}
