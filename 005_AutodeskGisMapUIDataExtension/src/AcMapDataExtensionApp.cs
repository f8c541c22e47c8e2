/*
 * Registers AutoCAD Map commands that ask at the command line for identifiers such as a feature
 * source, schema, feature class, extension name or layer handle, and then open a joins or
 * extended-properties dialog or add a calculated property. Every command collects its answers one
 * prompt at a time and stops at the first prompt that does not return OK. It then checks that the
 * target layer may be changed before doing anything else. The define commands take the layer
 * handle directly. The other commands derive it from the feature source and extension name.
 */
using System;
using System.Text;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Gis.Map.UI.DataExtension;
using System.Windows.Forms;

namespace Autodesk.Gis.Map.UI.DataExtension
{
  /// <summary>
  /// Implements IExtensionApplication so AutoCAD can load the assembly. Initialize and Terminate
  /// are empty, and the class has no fields, so each command works only from its own prompts.
  /// </summary>
  public class AcMapDataExtensionApp : Autodesk.AutoCAD.Runtime.IExtensionApplication
  {
    #region IExtensionApplication Members
    public virtual void Initialize()
    {
    }

    public virtual void Terminate()
    {
    }
    #endregion

    /// <summary>
    /// Registered in the AcMapDataExtensionUI group. The Transparent flag lets AutoCAD run this
    /// command while another command is active.
    /// </summary>
    [CommandMethod("AcMapDataExtensionUI", "MapDefineJoin",
    CommandFlags.Transparent)]
    public static void DefineJoinCmd()
    {
      // The answer slots follow the order of the prompts: 0 is the feature source, 1 the schema, 2
      // the feature class and 3 the layer handle. Later calls pick values by these positions.
      string[] retArr = new string[4];
      String[] queries = new string[4];
      queries[0] = Resource.String("PromptFeatureSourceName");
      queries[1] = Resource.String("PromptSchemaName");
      queries[2] = Resource.String("PromptFeatureClassName");
      queries[3] = Resource.String("PromptForLayerHandle");

      Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

      bool userAborting = false;
      // The loop stops at the first prompt whose status is not OK, for example when the user
      // cancels. Any later slots are left null.
      for (int i = 0; !userAborting && i < 4; i++)
      {
        PromptResult pStrRes = ed.GetString(queries[i]);
        if (pStrRes.Status == PromptStatus.OK)
          retArr[i] = pStrRes.StringResult;
        else
          userAborting = true;
      }

      // Because of short-circuit evaluation, CanLayerBeChanged only runs when all four answers
      // were given, so it never receives a null handle from an aborted prompt. When it returns
      // false, it has already printed its own message.
      if (userAborting || !CanLayerBeChanged(retArr[3]))
      { 
        return;
      }

      JoinsForm dlg = new JoinsForm();
      // An empty result means the layer has no extension name yet. In that case the dialog is
      // started through the overload without an extension name.
      String sExtensionName = AcMapCalculationHelper.GetExtensionName(retArr[3]);
      if (sExtensionName.Length == 0)
      { 
        dlg.InitializeToDefine(retArr[0], retArr[1], retArr[2], retArr[3]);
      }
      else
      {
        dlg.InitializeToDefine(retArr[0], retArr[1], retArr[2], retArr[3], sExtensionName);
      }

      // ShowDialog is modal, so the command does not return until the dialog is closed.
      dlg.ShowDialog();
    }

    [CommandMethod("AcMapDataExtensionUI", "MapDefineCalculation",
    CommandFlags.Transparent)]
    public static void DefineCalculationCmd()
    {
      // Same order as MapDefineJoin, except that the fourth prompt uses the calculation-specific
      // layer-handle text.
      string[] retArr = new string[4];
      String[] queries = new string[4];
      queries[0] = Resource.String("PromptFeatureSourceName");
      queries[1] = Resource.String("PromptSchemaName");
      queries[2] = Resource.String("PromptFeatureClassName");
      queries[3] = Resource.String("PromptForLayerHandleCalculation");

      Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

      bool userAborting = false;
      for (int i = 0; !userAborting && i < 4; i++)
      {
        PromptResult pStrRes = ed.GetString(queries[i]);
        if (pStrRes.Status == PromptStatus.OK)
          retArr[i] = pStrRes.StringResult;
        else
          userAborting = true;
      }

      if (userAborting || !CanLayerBeChanged(retArr[3]))
      { 
        return;
      }

      // No dialog is shown; the helper receives the four answers in prompt order.
      AcMapCalculationHelper.AddCalculatedProperty(retArr[0], retArr[1], retArr[2], retArr[3]);
      return;
    }    
    
    [CommandMethod("AcMapDataExtensionUI", "MapAppendJoin",
    CommandFlags.Transparent)]
    public static void AppendJoinCmd()
    {
      // Only two values are prompted for here; the layer handle needed for the edit check is
      // looked up from them afterwards.
      string[] retArr = new string[2];
      String[] queries = new string[2];
      queries[0] = Resource.String("PromptFeatureSourceName");
      queries[1] = Resource.String("PromptExtensionName");

      Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

      bool userAborting = false;
      for (int i = 0; !userAborting && i < 2; i++)
      {
        PromptResult pStrRes = ed.GetString(queries[i]);
        if (pStrRes.Status == PromptStatus.OK)
          retArr[i] = pStrRes.StringResult;
        else
          userAborting = true;
      }
      // GetLayerIdHandle is only called when both prompts succeeded, and the handle it returns
      // then goes through the same changeability check as the define commands.
      if (userAborting || !CanLayerBeChanged(
        AcMapCalculationHelper.GetLayerIdHandle(retArr[0], retArr[1])))
      { 
        return;
      }

      JoinsForm dlg = new JoinsForm();
      // The dialog has to be initialized with the source and extension before ShowDialog so that
      // it opens in append mode.
      dlg.InitializeToAppend(retArr[0], retArr[1]);

      dlg.ShowDialog();
    }
    [CommandMethod("AcMapDataExtensionUI", "MapEditJoin",
    CommandFlags.Transparent)]
    public static void EditJoinCmd()
    {
      // The third answer is the join name, which InitializeToEdit uses to choose which join to
      // edit.
      string[] retArr = new string[3];
      String[] queries = new string[3];
      queries[0] = Resource.String("PromptFeatureSourceName");
      queries[1] = Resource.String("PromptExtensionName");
      queries[2] = Resource.String("PromptJoinName");

      Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

      bool userAborting = false;
      for (int i = 0; !userAborting && i < 3; i++)
      {
        PromptResult pStrRes = ed.GetString(queries[i]);
        if (pStrRes.Status == PromptStatus.OK)
          retArr[i] = pStrRes.StringResult;
        else
          userAborting = true;
      }
      if (userAborting || !CanLayerBeChanged(
        AcMapCalculationHelper.GetLayerIdHandle(retArr[0], retArr[1])))
      { 
        return;
      }

      JoinsForm dlg = new JoinsForm();
      dlg.InitializeToEdit(retArr[0], retArr[1], retArr[2]);
      dlg.ShowDialog();
    }

    [CommandMethod("AcMapDataExtensionUI", "MapManageExtension",
    CommandFlags.Transparent)]
    public static void ManageExtensionCmd()
    {
      string[] retArr = new string[2];
      String[] queries = new string[2];
      queries[0] = Resource.String("PromptFeatureSourceName");
      queries[1] = Resource.String("PromptExtensionName");

      Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

      bool userAborting = false;
      for (int i = 0; !userAborting && i < 2; i++)
      {
        PromptResult pStrRes = ed.GetString(queries[i]);
        if (pStrRes.Status == PromptStatus.OK)
          retArr[i] = pStrRes.StringResult;
        else
          userAborting = true;
      }
      if (userAborting || !CanLayerBeChanged(
      AcMapCalculationHelper.GetLayerIdHandle(retArr[0], retArr[1])))
      { 
        return;
      }

      // Only the return status of ReadKeyValue is tested; the value written to toCheck is not read
      // afterwards.
      KeyValue toCheck;
      // Any status other than ValuePresent prints the invalid-input message and returns without
      // opening the dialog.
      if (AcMapCalculationHelper.ReadKeyValue(retArr[0],  retArr[1], "", out toCheck) != SchemaReturnValues.ValuePresent)
      {
        ed.WriteMessage(Resource.String("ErrorInvalidInputData"));
        return;
      }

      // The source and extension are passed to the constructor, so no separate initialize call is
      // made before ShowDialog.
      ManageExtendedProperties dlg = new ManageExtendedProperties(retArr[0], retArr[1]);
      dlg.ShowDialog();
    }

    [CommandMethod("AcMapDataExtensionUI", "MapManageCalculation",
    CommandFlags.Transparent)]
    public static void ManageCalculationCmd()
    {
      // Follows the same steps as MapManageExtension and ends in the same dialog type with the
      // same two answers.
      string[] retArr = new string[2];
      String[] queries = new string[2];
      queries[0] = Resource.String("PromptFeatureSourceName");
      queries[1] = Resource.String("PromptExtensionName");

      Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

      bool userAborting = false;
      for (int i = 0; !userAborting && i < 2; i++)
      {
        PromptResult pStrRes = ed.GetString(queries[i]);
        if (pStrRes.Status == PromptStatus.OK)
          retArr[i] = pStrRes.StringResult;
        else
          userAborting = true;
      }
      if (userAborting || !CanLayerBeChanged(
      AcMapCalculationHelper.GetLayerIdHandle(retArr[0], retArr[1])))
      { 
        return;
      }

      KeyValue toCheck;
      if (AcMapCalculationHelper.ReadKeyValue(retArr[0],  retArr[1], "", out toCheck) != SchemaReturnValues.ValuePresent)
      {
        ed.WriteMessage(Resource.String("ErrorInvalidInputData"));
        return;
      }

      ManageExtendedProperties dlg = new ManageExtendedProperties(retArr[0], retArr[1]);
      dlg.ShowDialog();
    }

    /// <summary>
    /// Converts the helper's integer code into a yes or no answer and prints the matching message
    /// for each refusal. For example, code 1 prints the outstanding-edits message and returns
    /// false, while an unlisted code such as 2 prints the invalid-input message.
    /// </summary>
    static private bool CanLayerBeChanged(String strLayerHandle)
    {
      bool retVal = false;
      Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
      int interValue = AcMapCalculationHelper.CanExtensionBeChanged(strLayerHandle);
      switch (interValue)
      {
      // Listing default first does not change matching, because C# only takes the default branch
      // when no case label equals the value.
      default:
        ed.WriteMessage(Resource.String("ErrorInvalidInputData"));
        break;
      case -1:
        ed.WriteMessage(Resource.String("ErrorDataSourceOffline"));
        break;
      case 1:
        ed.WriteMessage(Resource.String("ErrorOutstandingEdits"));
        break;
      case 0:
        retVal = true;
        break;
      }
      // retVal is only set to true in the case for code 0, so every other code makes the calling
      // command return early.
      return retVal;
    }

  }

}
