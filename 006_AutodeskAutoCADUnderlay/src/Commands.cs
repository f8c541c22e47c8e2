/*
 * Registers the AutoCAD commands that attach, clip, adjust and show layers for DWF, DGN and PDF
 * underlays. There are two attach paths. AttachDialog and AttachCmdLine each get a file and its
 * sheets from AttachUnderlayDialog.GetSheets. The command-line path also stores a definition in a
 * per-type subdictionary of the named objects dictionary. Both paths then call
 * UnderlayAttachWorker, which drags a jig for insertion, scale and rotation and appends a
 * reference to the current space. Static fields carry defaults between invocations in a session:
 * last scale and rotation, adjust keyword, fade, contrast, monochrome and per-format dialog
 * settings. The command-line handlers open a transaction first, because AttachCmdLine writes
 * through TopTransaction and the handler commits only when it reports success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Resources;
using Autodesk.AutoCAD.Underlay;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Underlay
{
    /// <summary>
    /// Only static members are used: the private constructor below prevents instances, and all
    /// state that must survive between commands is held in the static fields that follow.
    /// </summary>
    public sealed class Commands
    {
        //IDs of the strings in the C++ module's resources
        const int IDS_CLIP_PDF_PROMPT = 226;
        const int IDS_SELECT_PDF_PROMPT = 227;
        /// <summary>
        /// The PDF file filter is passed to its descriptor as a numeric native ID, while the DWF
        /// and DGN descriptors receive resource names as strings.
        /// </summary>
        const int IDS_PDF_FILEOPEN_EXT_FLTR = 229;
        const int IDS_PDF_ATTACH_CLI_PROMPT = 237;
        const int IDS_PDF_ITEMLISTPROMPT = 238;
        /// <summary>
        /// Each of these IDs is resolved through getExtensionString at the point of use, never
        /// through LocalResources, so they must exist in the native module that method loads.
        /// </summary>
        const int IDS_PDF_NOITEMMATCH = 239;

        // to let us use the previous AttachJig
        static Scale3d m_defaultScale = new Scale3d( 1.0 );

        //Default values
        static string defaultAdjust = "FADE";
        /// <summary>
        /// Fade and contrast start at the reference class defaults and are replaced by the last
        /// value AdjustCmdLn committed, so the next integer prompt offers that value on Enter.
        /// </summary>
        static int defaultFade = UnderlayReference.DefaultFade;
        static int defaultContrast = UnderlayReference.DefaultContrast;
        /// <summary>
        /// Held as keyword text, YES or NO, because it is assigned directly as the default of the
        /// monochrome keyword prompt.
        /// </summary>
        static string defaultMonochrome = "NO";

        // file block definitions
        static UnderlayFileDescriptor m_DwfFileDesc = new UnderlayFileDescriptor(
            typeof(DwfDefinition), typeof(DwfReference), "DWF", "IDS_DWF_FILEOPEN_EXT_FLTR");
        /// <summary>
        /// Each descriptor pairs a definition type with its reference type, a display name and a
        /// file filter. The selection helpers compare the reference type against the incoming Type
        /// to pick prompts and error names.
        /// </summary>
        static UnderlayFileDescriptor m_DgnFileDesc = new UnderlayFileDescriptor(
            typeof(DgnDefinition), typeof(DgnReference), "DGN", "IDS_DGN_FILEOPEN_EXT_FLTR");
        /// <summary>
        /// The display names DWF, DGN and PDF are also used as the extension added to typed file
        /// names without one, and as the dialog name prefix.
        /// </summary>
        static UnderlayFileDescriptor m_PdfFileDesc = new UnderlayFileDescriptor(
            typeof(PdfDefinition), typeof(PdfReference), "PDF", IDS_PDF_FILEOPEN_EXT_FLTR); // from C++ module

        /// <summary>
        /// Per-format attach dialog settings, passed by ref into AttachDialog. They are replaced
        /// only after an underlay is actually attached, so cancelling or failing keeps the previous
        /// state for the next dialog.
        /// </summary>
        static UnderlayAttachDlgSettings m_dwfAttachSettings = new UnderlayAttachDlgSettings(true, true, false, 0);
        static UnderlayAttachDlgSettings m_dgnAttachSettings = new UnderlayAttachDlgSettings(true, true, false, 0);
        static UnderlayAttachDlgSettings m_pdfAttachSettings = new UnderlayAttachDlgSettings(true, true, false, 0);

        /// <summary>
        /// Like m_defaultScale, this value seeds each new UnderlayAttachJig and is overwritten with
        /// the rotation the last attachment used.
        /// </summary>
        private static double m_defaultRotation = 0;

        private Commands()
        {
        }

        // the one place where we do the add to model space, add to our dictionary, add the autocad underlay for the service object
        static ObjectId UnderlayAttachWorker(UnderlayAttachDlgParameters parameters, Type underlayType, Type underlayDefType)
        {
            // Stays null unless the entity is appended. Every cancel path returns it unchanged,
            // callers treat a null id as failure, and the using block disposes the uncommitted
            // transaction.
            ObjectId newUnderlayId = new ObjectId();
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            // When a caller already holds a transaction, this one is nested inside it. Its commit
            // only reaches the database once the caller's outer transaction is also committed.
            using (Transaction trans = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                DBDictionary namedObjectsDict = (DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);

                // The subdictionary name comes from the definition type. It is the same key
                // AttachCmdLine uses when storing definitions, so the lookups on both sides agree.
                string className = UnderlayDefinition.GetDictionaryKey(underlayDefType);
                // get the dictionary for the underlay definitions
                DBDictionary defDict = (DBDictionary)trans.GetObject(namedObjectsDict.GetAt(className), OpenMode.ForWrite);

                // The definition must already be stored under parameters.Key. This method only
                // looks it up and never creates one, so a missing key fails here before any
                // prompting.
                ObjectId underlayDefId = defDict.GetAt(parameters.Key);

                // DGNLS does not set this underlayItem as it should have -- in this case the workaround is to initialize it here
                if (underlayDefType == typeof(DgnDefinition))
                {
                    // Opened read-only just to reach its UnderlayItem for the thumbnail read
                    // below.
                    UnderlayDefinition def = (UnderlayDefinition)trans.GetObject(underlayDefId, OpenMode.ForRead);
                    UnderlayItem item = def.UnderlayItem;
                    try
                    {
                        // The bitmap is discarded; the read is done only for its effect on the
                        // item.
                        Bitmap thumbnail = item.Thumbnail;
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        // Only UnexpectedMemoryCorruption is swallowed. Any other AutoCAD error
                        // propagates out of the worker to the caller's catch block, and the
                        // transaction is disposed uncommitted.
                        if (ex.ErrorStatus != ErrorStatus.UnexpectedMemoryCorruption) { throw; }
                    }
                }
                // CurrentSpaceId targets whichever space is active, so the reference lands in
                // model space or the current layout accordingly.
                BlockTableRecord blkTbRec = (BlockTableRecord)trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                // Activator builds an instance of the concrete reference type the caller passed
                // in, for example DwfReference when attaching a DWF.
                using (UnderlayReference xref = (UnderlayReference)Activator.CreateInstance(underlayType))
                {
                    xref.DefinitionId = underlayDefId;

                    // open up the editor so we can use the jig -- I put this here since we need a reference xref (which we will just clone)
                    Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                    // we need the def id to init the UnderlayAttach jig
                    UnderlayAttachJig jig = new UnderlayAttachJig(xref, m_defaultScale, m_defaultRotation);
                    // The jig starts from the supplied insertion point, scale and rotation, so
                    // each drag step previews with the values of the steps that were not prompted.
                    jig.InsertionPoint = parameters.InsertionPoint;
                    jig.ScaleFactor = parameters.ScaleFactor;
                    jig.RotationFactor = parameters.RotationFactor;

                    // insertion point 
                    Point3d insertionPoint = parameters.InsertionPoint;
                    // Without prompting, the supplied insertion point is used as is.
                    if (parameters.PromptInsertion)
                    {
                        PromptResult prIns = null;
                        jig.PromptType = PromptTypeOptions.InsertionPoint;

                        // An empty response (None) prints an error and drags again. Cancel
                        // abandons the attach before anything is appended. Any other status leaves
                        // the loop and takes the jig's current point.
                        do
                        {
                            prIns = ed.Drag(jig);
                            if (prIns.Status == PromptStatus.Cancel)
                            {
                                return newUnderlayId;
                            }
                            else if (prIns.Status == PromptStatus.None)
                            {
                                ed.WriteMessage("\n" + LocalResources.GetString("ERR_MUSTSPECIFYINSERTION"));
                            }
                        } while (prIns.Status == PromptStatus.None);

                        // init our point with the returned value from the jig
                        insertionPoint = jig.InsertionPoint;
                    }
                    // Position is set before the scale drag, so the scale preview is anchored at
                    // the chosen point.
                    xref.Position = insertionPoint;

                    // and now our scale
                    Scale3d scale = parameters.ScaleFactor;
                    // Without prompting, the supplied scale is used unchanged.
                    if (parameters.PromptScale)
                    {
                        jig.PromptType = PromptTypeOptions.ScaleFactor;
                        PromptResult prScale = null;
                        do
                        {
                            // Units are re-read on each pass because a keyword response repeats
                            // the loop, and the dimension message is printed again each time.
                            UnitsValue drawingUnits = Application.DocumentManager.MdiActiveDocument.Database.Insunits;
                            UnitsValue sheetUnits = parameters.SheetUnits;

                            // default to drawing's units (CAKE-333):
                            if (sheetUnits == UnitsValue.Undefined)
                                sheetUnits = drawingUnits;

                            // Example: sheet units of inches and drawing units of millimeters give
                            // a factor of 25.4. An 8.5 by 11 sheet is then reported as 215.9000 by
                            // 279.4000. Undefined drawing units give a factor of 1, so the extents
                            // are shown unscaled.
                            double underlayScale = (drawingUnits == UnitsValue.Undefined)
                                ? 1
                                : UnitsConverter.GetConversionFactor(sheetUnits, drawingUnits);
                            jig.DefaultScale = new Scale3d(underlayScale);
                            jig.UnitsConversionFactor = underlayScale;

                            // Length is the Y span and width the X span of the sheet extents, both
                            // in sheet units before the conversion factor is applied.
                            double sheetLength = parameters.SheetExtents.MaxPoint.Y - parameters.SheetExtents.MinPoint.Y;
                            double sheetWidth = parameters.SheetExtents.MaxPoint.X - parameters.SheetExtents.MinPoint.X;

                            sheetLength *= underlayScale;
                            sheetWidth *= underlayScale;

                            // The units label is the drawing's Insunits enum name with any "Units"
                            // text removed.
                            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" +
                                string.Format(LocalResources.GetString("IDS_DIMENSIONS"),
                                    sheetWidth.ToString("F4"),
                                    sheetLength.ToString("F4"),
                                    Application.DocumentManager.MdiActiveDocument.Database.Insunits.ToString().Replace("Units", "")));

                            // A keyword response continues the loop to print dimensions and drag
                            // again. Cancel returns without appending. Any other status ends the
                            // loop and takes the jig's scale.
                            prScale = ed.Drag(jig);
                            if (prScale.Status == PromptStatus.Keyword)
                            {
                                // allow the keyword prompt to re-prompt from within this loop without bailing
                                continue;
                            }
                            else if (prScale.Status == PromptStatus.Cancel)
                            {
                                return newUnderlayId;
                            }
                        } while (prScale.Status == PromptStatus.Keyword);

                        // our scale is now the return from the jig
                        scale = jig.ScaleFactor;
                    }
                    // The default scale is updated before rotation is asked, so cancelling at the
                    // rotation prompt still changes the scale offered to the next attachment.
                    xref.ScaleFactors = scale;
                    // capture the "default" scale for the next insertion
                    m_defaultScale = scale;

                    // finally, the rotation factor
                    double rotStuff = parameters.RotationFactor; // bring it in from the UI so we can cancel out
                    if (parameters.PromptRotation)
                    {
                        jig.PromptType = PromptTypeOptions.RotationFactor;
                        // Unlike the insertion and scale steps, this prompt is asked only once.
                        // Every status except Cancel takes the jig's current rotation.
                        PromptResult prRotFact = ed.Drag(jig);
                        if (prRotFact.Status == PromptStatus.Cancel)
                        {
                            return newUnderlayId;
                        }

                        // similarly, our rotation factor is now the return from the jig
                        rotStuff = jig.RotationFactor;
                    }
                    xref.Rotation = rotStuff;
                    m_defaultRotation = rotStuff;

                    // The normal is the cross product of the current UCS X and Y axes, so the
                    // underlay lies in the UCS plane. With the world UCS, (1,0,0) × (0,1,0) gives
                    // (0,0,1).
                    Vector3d xDir = Application.DocumentManager.MdiActiveDocument.Database.Ucsxdir;
                    Vector3d yDir = Application.DocumentManager.MdiActiveDocument.Database.Ucsydir;
                    xref.Normal = xDir.CrossProduct(yDir);

                    // AppendEntity has to come before AddNewlyCreatedDBObject so that the
                    // transaction tracks an object that already belongs to the database.
                    newUnderlayId = blkTbRec.AppendEntity(xref);
                    trans.AddNewlyCreatedDBObject(xref, true /* Add to the TransactionManager's queue for processing */);
                }
                // Reached only when every requested prompt succeeded; each early return leaves the
                // transaction to be disposed uncommitted.
                trans.Commit();
            }
            return newUnderlayId;
        }

        /// <summary>
        /// Asks the user to selects the type of underlay as specified by refType. If no selection
        /// is made, then an array holding a null id is returned.
        /// </summary>
        /// <param name="refType">The reference type to select.</param>
        /// <returns>Returns the selected ObjectIds.</returns>
        static ObjectId[] GetClipSelection(Type refType)
        {
            string prompt;
            // The DGN and DWF prompts come from LocalResources by name, and the PDF prompt from
            // the native module by ID. Any type other than DGN or PDF is treated as DWF, checked
            // only by a debug assertion.
            if (refType == m_DgnFileDesc.ReferenceType)
            {
                prompt = LocalResources.GetString("IDS_CLIP_DGN_PROMPT");
            }
            else if (refType == m_PdfFileDesc.ReferenceType)
            {
                prompt = getExtensionString(IDS_CLIP_PDF_PROMPT);
            }
            else
            {
                DebugUtil.Assert(refType == m_DwfFileDesc.ReferenceType, "Unexpected refType!");
                prompt = LocalResources.GetString("IDS_CLIP_DWF_PROMPT");
            }
            // Clipping acts on one underlay, so this goes down the single-selection path, which
            // honours a pickfirst set.
            return GetSelection(false, prompt, refType);
        }

        /// <summary>
        /// Selects underlays for AdjustCmdLn. The true flag sends it down the multiple-selection
        /// path, so one adjustment can be applied to many references at once.
        /// </summary>
        static ObjectId[] GetAdjustSelection(Type refType)
        {
            string prompt;
            if (refType == m_DgnFileDesc.ReferenceType)
            {
                prompt = LocalResources.GetString("IDS_SELECT_DGN_PROMPT");
            }
            else if (refType == m_PdfFileDesc.ReferenceType)
            {
                prompt = getExtensionString(IDS_SELECT_PDF_PROMPT);
            }
            else
            {
                DebugUtil.Assert(refType == m_DwfFileDesc.ReferenceType, "Unexpected refType!");
                prompt = LocalResources.GetString("IDS_SELECT_DWF_PROMPT");
            }
            return GetSelection(true, prompt, refType);
        }

        /// <summary>
        /// Prompt choice matches the other helpers except for a leading newline on the DGN prompt.
        /// Selection is single, and the layers commands read only element 0.
        /// </summary>
        static ObjectId[] GetLayersSelection(Type refType)
        {
            string prompt;
            if (refType == m_DgnFileDesc.ReferenceType)
            {
                prompt = "\n" + LocalResources.GetString("IDS_SELECT_DGN_PROMPT");
            }
            else if (refType == m_PdfFileDesc.ReferenceType)
            {
                prompt = getExtensionString(IDS_SELECT_PDF_PROMPT);
            }
            else
            {
                DebugUtil.Assert(refType == m_DwfFileDesc.ReferenceType, "Unexpected refType!");
                prompt = LocalResources.GetString("IDS_SELECT_DWF_PROMPT");
            }

            return GetSelection(false, prompt, refType);
        }

        /// <summary>
        /// On failure the result is a one-element array holding ObjectId.Null. Callers can
        /// therefore always index element 0 and test it against Null.
        /// </summary>
        static ObjectId[] GetSelection(bool bAllowMultiple,
            string prompt, Type refType)
        {
            if (bAllowMultiple == false)
            {
                // GetSingleSelection yields ObjectId.Null on cancel, so the wrapped array follows
                // the same failure convention.
                ObjectId id = GetSingleSelection(prompt, refType);
                return new ObjectId[1] { id };
            }

            //Prompt the user to select one or more underlay entities
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionOptions pso = new PromptSelectionOptions();
            if (bAllowMultiple == true)
            {
                pso.MessageForAdding = "\n" + prompt; // fix for CAKE-237
            }
            pso.SingleOnly = false;
            // Objects on locked layers are rejected, matching AllowObjectOnLockedLayer = false in
            // the single-selection path.
            pso.RejectObjectsOnLockedLayers = true;

            // The filter matches the DXF name of refType's runtime class, so only underlays of the
            // requested kind can be picked.
            SelectionFilter filter = new SelectionFilter(
                new TypedValue[] {
                    new TypedValue((int)DxfCode.Start,
                                   RXObject.GetClass(refType).DxfName)
                }
            );
            PromptSelectionResult res = null;
            res = ed.GetSelection(pso, filter);

            // Any other status, such as a cancel or an empty selection, falls through to the null
            // array.
            if (res.Status == PromptStatus.OK)
            {
                return res.Value.GetObjectIds();
            }

            return new ObjectId[] { ObjectId.Null };
        }


        //We support some type of preselection and in which case this method
        //should not prompt the user.  
        static ObjectId GetSingleSelection(string prompt, Type type)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // Support for pre-selection
            PromptSelectionResult pr = ed.SelectImplied();
            if (pr.Status == PromptStatus.OK)
            {
                SelectionSet ss = pr.Value;
                ObjectId[] ids = ss.GetObjectIds();
                // More than one preselected object prints an invalid-selection message and falls
                // through to the interactive prompt. A single object of the wrong type prints the
                // type error and also falls through.
                if (ids.Length > 1)
                {
                    ed.WriteMessage(LocalResources.GetString("IDS_INVALIDSELECTION") + "\n");
                }
                else
                {
                    if (CheckSelectedTypeIds(ids, type, true))
                        return ids[0];
                }
            }

            PromptEntityOptions peo = new PromptEntityOptions(prompt);
            peo.AllowObjectOnLockedLayer = false;
            // Loops until the picked entity is exactly the requested type. Any status other than
            // OK ends the loop at once and returns ObjectId.Null.
            do
            {
                PromptEntityResult per = ed.GetEntity(peo);

                switch (per.Status)
                {
                    case PromptStatus.OK:
                        {
                            ObjectId[] ids = new ObjectId[] { per.ObjectId };
                            // A wrong type prints the error inside the check and the break leads
                            // to another pick.
                            if (CheckSelectedTypeIds(ids, type, true))
                                return per.ObjectId;
                        }
                        break;

                    default:
                        return ObjectId.Null;
                }
            } while (true);
        }

        /// <summary>
        /// Checks selected ids correspond to entities of the specified type.
        /// </summary>
        /// <param name="ids">The IDs to check.</param>
        /// <param name="type">The type the IDs needs to conform to.</param>
        /// <returns>
        /// If an ID is not an exact type, then false is returned.  If all IDs are of the
        /// specified type, then true is returned.
        /// </returns>
        static bool CheckSelectedTypeIds(ObjectId[] ids, Type type, bool displayErrorMessage)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // A read-only transaction that is never committed; disposing it simply ends the reads.
            using (Transaction trans = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in ids)
                {
                    DBObject obj = trans.GetObject(id, OpenMode.ForRead);
                    Type objType = obj.GetType();
                    // we need an exact match - no subclasses!
                    if (objType != type)
                    {
                        if (displayErrorMessage == true)
                        {
                            string refName = "";
                            // The name in the error is chosen by comparing against the DGN and DWF
                            // reference types, and anything else is reported as PDF.
                            if (type == m_DgnFileDesc.ReferenceType)
                                refName = m_DgnFileDesc.DisplayName;
                            else if (type == m_DwfFileDesc.ReferenceType)
                                refName = m_DwfFileDesc.DisplayName;
                            else
                                refName = m_PdfFileDesc.DisplayName;

                            string resp = string.Format(LocalResources.GetString("IDS_NOT_UNDERLAY"), refName);
                            ed.WriteMessage("\n" + resp + "\n");
                        }
                        // Stops at the first mismatch, so later ids are never opened. An empty
                        // array skips the loop and returns true.
                        return false;
                    }
                }
                return true;
            }
        }


        static void AdjustCmdLn(string fileType, Type refType)
        {
            ObjectId[] ids = GetAdjustSelection(refType);
            // GetAdjustSelection never returns an empty array, so the check that matters is the
            // next one: a lone ObjectId.Null means nothing was selected.
            if (ids.Length > 0)
            {
                if (ids.Length != 1 || ids[0] != ObjectId.Null)
                {
                    // The value -1 means "not chosen yet"; the integer prompt loops below repeat
                    // while the value stays -1.
                    int fade = -1;
                    int contrast = -1;
                    bool monochrome = false;

                    Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                    // The display name is formatted into the prompt. The three keywords default to
                    // the last adjustment made this session, which starts as FADE.
                    PromptKeywordOptions pko = new PromptKeywordOptions("\n" + string.Format(LocalResources.GetString("IDS_DWFADJUSTCMDPROMPT"), fileType), "FADE CONTRAST MONOCHROME");
                    pko.Keywords.Default = defaultAdjust;
                    PromptResult pr = ed.GetKeywords(pko);

                    if (pr.Status == PromptStatus.OK)
                    {
                        Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = Application.DocumentManager.MdiActiveDocument.TransactionManager;
                        switch (pr.StringResult)
                        {
                            case "FADE":
                                {
                                    PromptIntegerResult result;
                                    PromptIntegerOptions options;
                                    do
                                    {
                                        // The fade limits fill the placeholders in the prompt text
                                        // and also bound the input, so the editor itself rejects
                                        // values outside that range.
                                        options = new PromptIntegerOptions(
                                            string.Format("\n" + LocalResources.GetString("IDS_ATTENUATIONPROMPT"),
                                            UnderlayReference.FadeLowerLimit, UnderlayReference.FadeUpperLimit));
                                        // UseDefaultValue lets Enter accept the previous fade, and
                                        // AllowZero keeps 0 as a valid entry.
                                        options.DefaultValue = defaultFade;
                                        options.AllowNegative = false;
                                        options.AllowZero = true;
                                        options.UseDefaultValue = true;
                                        options.LowerLimit = UnderlayReference.FadeLowerLimit;
                                        options.UpperLimit = UnderlayReference.FadeUpperLimit;

                                        result = ed.GetInteger(options);
                                        // Cancel returns before any transaction starts, so no
                                        // reference is changed and defaultAdjust is not updated.
                                        if (result.Status == PromptStatus.Cancel)
                                            return;

                                        fade = result.Value;
                                    } while (fade == -1); // Loop until the default has not been set.

                                    // All selected references are updated in one transaction, so
                                    // the new fade applies to every one of them or, if committing
                                    // fails, to none.
                                    using (Transaction trans = tm.StartTransaction())
                                    {
                                        foreach (ObjectId id in ids)
                                        {
                                            //Note that in the UI for DWFs, we remove the ability to adjust the fade, CAKE-334
                                            UnderlayReference wd =
                                                (UnderlayReference)trans.GetObject(id, OpenMode.ForWrite);
                                            wd.Fade = fade;
                                        }
                                        trans.Commit();
                                    }
                                    // Stored only after the commit, and becomes the default for
                                    // the next FADE prompt.
                                    defaultFade = fade;
                                } break;
                            // Same flow as FADE but bounded by the contrast limits; the committed
                            // value becomes the next contrast default.
                            case "CONTRAST":
                                {
                                    PromptIntegerResult result;
                                    PromptIntegerOptions options;
                                    do
                                    {
                                        options = new PromptIntegerOptions(
                                            string.Format("\n" + LocalResources.GetString("IDS_CONTRASTPROMPT"),
                                            UnderlayReference.ContrastLowerLimit, UnderlayReference.ContrastUpperLimit));
                                        options.DefaultValue = defaultContrast;
                                        options.AllowNegative = false;
                                        options.UseDefaultValue = true;
                                        options.AllowZero = true;
                                        options.LowerLimit = UnderlayReference.ContrastLowerLimit;
                                        options.UpperLimit = UnderlayReference.ContrastUpperLimit;
                                        result = ed.GetInteger(options);
                                        if (result.Status == PromptStatus.Cancel)
                                            return;

                                        contrast = result.Value;
                                    } while (contrast == -1); // Loop until the default has not been set.

                                    using (Transaction trans = tm.StartTransaction())
                                    {
                                        foreach (ObjectId id in ids)
                                        {
                                            UnderlayReference wd =
                                                (UnderlayReference)trans.GetObject(id, OpenMode.ForWrite);
                                            wd.Contrast = contrast;
                                        }
                                        trans.Commit();
                                    }
                                    defaultContrast = contrast;
                                } break;
                            // Monochrome uses a YES/NO keyword prompt instead of an integer. A
                            // non-OK answer breaks out without writing, yet defaultAdjust below
                            // still records MONOCHROME.
                            case "MONOCHROME":
                                {
                                    PromptKeywordOptions options = new PromptKeywordOptions("\n" +
                                         LocalResources.GetString("IDS_MONOCHROMEPROMPT"), "YES NO");
                                    options.Keywords.Default = defaultMonochrome;
                                    PromptResult result = ed.GetKeywords(options);
                                    if (result.Status != PromptStatus.OK)
                                        break;
                                    switch (result.StringResult)
                                    {
                                        case "YES":
                                            monochrome = true;
                                            break;
                                        case "NO":
                                            monochrome = false;
                                            break;
                                        default:
                                            // An unrecognised keyword string returns at once,
                                            // leaving the references and both defaults as they
                                            // were.
                                            return;
                                    }
                                    using (Transaction trans = tm.StartTransaction())
                                    {
                                        foreach (ObjectId id in ids)
                                        {
                                            UnderlayReference wd =
                                                (UnderlayReference)trans.GetObject(id, OpenMode.ForWrite);
                                            wd.Monochrome = monochrome;
                                        }
                                        trans.Commit();
                                        // The chosen YES or NO text becomes the default for the
                                        // next monochrome prompt.
                                        defaultMonochrome = result.StringResult;
                                    }
                                } break;
                            default: // cancel or other strings ("on", "off", etc.)
                                break;
                        }
                        // Runs whenever the first keyword prompt succeeded and no sub-step
                        // returned early, so the chosen keyword is offered first next time.
                        defaultAdjust = pr.StringResult;
                    }
                }
            }
        }

        static bool AttachCmdLine(UnderlayHost host, string underlayItemType, UnderlayFileDescriptor desc)
        {
            // file types
            Type definitionType = desc.DefinitionType;
            Type referenceType = desc.ReferenceType;
            string displayName = desc.DisplayName;

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // The open-file prompt prefers the command line but still sets a dialog name, caption
            // and filter for when a file dialog is shown.
            PromptOpenFileOptions pfno = new PromptOpenFileOptions(
                string.Format(LocalResources.GetString("IDS_GETFILECMDLINEPROMPT"),
                displayName));
            pfno.DialogName = displayName + "openDialog";
            pfno.DialogCaption = string.Format(LocalResources.GetString("ID_OPENFILEDIA_TITLE"), displayName);
            pfno.Filter = desc.FileFilter;
            pfno.PreferCommandLine = true;
            UnderlayItem[] items = null;
            bool tryAgain;
            // Outer retry loop. An AutoCAD exception other than a broken reference or a user break
            // sets tryAgain and restarts from the file prompt.
            do
            {
                tryAgain = false;
                try
                {
                    PromptResult pr;
                    // get the underlay
                    bool promptAgain = true;
                    string fileName = null;
                    string filePath = null;
                    UnderlayItem selectedItem = null;
                    // The file prompt repeats until GetSheets returns at least one item, so a file
                    // with no usable items asks for another name rather than failing.
                    do
                    {
                        pr = ed.GetFileNameForOpen(pfno);
                        if (pr.Status != PromptStatus.OK)
                        {
                            return false;
                        }
                        fileName = pr.StringResult.Trim();
                        // A name typed without an extension gets the display name as its
                        // extension; for example, plan becomes plan.DWF.
                        if (Path.HasExtension(fileName) == false)
                        {
                            fileName = Path.ChangeExtension(fileName, displayName);
                        }
                        // FindFile resolves the typed name against the active database's search
                        // paths. GetSheets receives the resolved path, while the typed name is
                        // kept for the definition's source name.
                        filePath = HostApplicationServices.Current.FindFile(fileName,
                            Application.DocumentManager.MdiActiveDocument.Database, FindFileHint.Default);
                        items = AttachUnderlayDialog.GetSheets(filePath, host, desc, false, false);
                        if (items != null && items.Length > 0)
                        {
                            promptAgain = false;
                        }
                    } while (promptAgain == true);
                    //Could have been from a non-reference file error
                    if (items == null)
                        return false;

                    // Keys compare ignoring case, so typing sheet1 selects an item named Sheet1.
                    // Add requires the item names to be unique under that comparison.
                    Dictionary<string, UnderlayItem> itemDictionary =
                        new Dictionary<string, UnderlayItem>(StringComparer.OrdinalIgnoreCase);
                    // populate the Dictionary
                    foreach (UnderlayItem item in items)
                    {
                        itemDictionary.Add(item.Name, item);
                    }

                    //Select the underlay item by name
                    PromptStringOptions pso = new PromptStringOptions("\n" +
                        string.Format(LocalResources.GetString("IDS_ITEMPROMPT"), 
                        underlayItemType));
                    pso.AllowSpaces = true;
                    // Pressing Enter picks the first item returned by GetSheets.
                    pso.DefaultValue = items[0].Name;
                    // For PDF, the whole prompt message is replaced by a native page prompt.
                    if (definitionType == typeof(PdfDefinition))
                    {
                        // Please note that this string should contain only one %s:
                        pso.Message = getExtensionString(IDS_PDF_ATTACH_CLI_PROMPT);   // Attach which page? (? for list)
                    }
                    promptAgain = true;
                    string itemName = null;
                    // Loops until a typed name matches an item. A ? response lists names instead,
                    // and a non-OK status at either prompt abandons the attach.
                    do
                    {
                        pr = ed.GetString(pso);
                        if (pr.Status != PromptStatus.OK)
                        {
                            return false;
                        }
                        // The response is trimmed before being compared with the localized
                        // question mark, so surrounding spaces still trigger the listing.
                        if (pr.StringResult.Trim() == LocalResources.GetString("IDS_QUESTIONMARK"))
                        {
                            string msg;
                            if (definitionType == typeof(PdfDefinition))
                            {
                                // Please note that this string should contain only one %s:
                                msg = getExtensionString(IDS_PDF_ITEMLISTPROMPT);   // List which pages? (*):
                            }
                            else
                            {
                                msg = string.Format(LocalResources.GetString("IDS_ITEMLISTPROMPT"),
                                    underlayItemType);
                            }

                            // The default * pattern is offered, so pressing Enter asks for every
                            // item.
                            PromptStringOptions opts = new PromptStringOptions(msg);
                            opts.DefaultValue = "*";
                            PromptResult res = ed.GetString(opts);
                            if (res.Status == PromptStatus.OK)
                            {
                                bool matchFound = false;
                                foreach (string name in itemDictionary.Keys)
                                {
                                    // Each item name is matched by Utils.WcMatch against the
                                    // entered pattern, and each hit is written on its own line.
                                    if (Utils.WcMatch(name, res.StringResult) == true)
                                    {
                                        matchFound = true;
                                        ed.WriteMessage("\n" + name);
                                    }
                                }
                                if (matchFound == false)
                                {
                                    if (definitionType == typeof(PdfDefinition))
                                    {
                                        // Please note that this string should contain
                                        // only one %s:
                                        msg = getExtensionString(IDS_PDF_NOITEMMATCH);   // No pages match.
                                    }
                                    else
                                    {
                                        msg = string.Format(LocalResources.GetString("IDS_ITEMNOMATCH"),
                                            underlayItemType);
                                    }
                                    ed.WriteMessage(msg + "\n");
                                }
                                else
                                {
                                    ed.WriteMessage("\n");
                                }
                                // After listing, TextScr is called and continue returns to the
                                // item prompt.
                                Utils.TextScr();
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        // could use the filter here - but use a dictionary because
                        // it makes it easier to '*' and '?' the item name
                        itemName = pr.StringResult;
                        if (itemDictionary.ContainsKey(itemName))
                        {
                            promptAgain = false;
                            selectedItem = itemDictionary[itemName];
                        }
                        else
                        {
                            // The message receives the typed name and the resolved path, and then
                            // the item prompt repeats.
                            ed.WriteMessage(string.Format(LocalResources.GetString("IDS_INVALIDITEMSELECTION") +
                                "\n", itemName, filePath));
                        }
                    } while (promptAgain == true);

                    // now do the file set
                    UnderlayDefinition definition = (UnderlayDefinition)
                        Activator.CreateInstance(definitionType);
                    // The source name keeps what the user typed, while SetUnderlayItem also
                    // receives the resolved path and the chosen item.
                    definition.SourceFileName = fileName;
                    definition.SetUnderlayItem(fileName, filePath, selectedItem);

                    //Add definition to the dictionary in the database -- they have
                    //a sub dictionary for each type for a total of three -- each is keyed by file
                    //without extension + "_" + item name
                    string defKey = Path.GetFileNameWithoutExtension(definition.ActiveFileName) +
                        LocalResources.GetString("IDS_SHEETKEYSEPARATOR") + selectedItem.Name;
                    // RepairSymbolName adjusts characters that symbol names do not allow, so the
                    // key can serve as a dictionary entry name. The key is the file name without
                    // extension, the separator, then the item name.
                    defKey = SymbolUtilityServices.RepairSymbolName(defKey, false);

                    #region Save to the database

                    Database db = Application.DocumentManager.MdiActiveDocument.Database;
                    // The caller's top transaction: the caller commits it, or disposes it to undo this.
                    Transaction trans = db.TransactionManager.TopTransaction;
                    {
                        // then the main named objects dictionary
                        DBDictionary NOD = (DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);

                        // then get the sub dictionary that is a dictionary of dictionaries
                        // get or create the sub dictionary for this type -- which type is stored in our member key
                        string className = UnderlayDefinition.GetDictionaryKey(definitionType);
                        // The type's subdictionary is created the first time a definition of that
                        // type is stored in the drawing.
                        if (NOD.Contains(className) == false)
                        {
                            using (DBDictionary dict = new DBDictionary())
                            {
                                NOD.SetAt(className, dict);
                                trans.AddNewlyCreatedDBObject(dict, true);
                            }
                        }

                        // then the dictionary that is for this definition type
                        DBDictionary defTypeDict = (DBDictionary)trans.GetObject(
                            NOD.GetAt(className), OpenMode.ForWrite);

                        // check for already attached -- unlike the ACAD reactor that handles renames
                        // we don't allow renames of underlays -- but we do need to handle overwriting
                        // of one file with another
                        foreach (DBDictionaryEntry entry in defTypeDict)
                        {
                            // Each entry supplies the existing key and the id of the stored
                            // definition, which is opened read-only to compare files.
                            DictionaryEntry de = (DictionaryEntry)entry;
                            UnderlayDefinition def = (UnderlayDefinition)trans.GetObject((ObjectId)de.Value,
                                OpenMode.ForRead);
                            // if they difer in file name then they (CAN'T) have the same file/sheet -- rename one
                            if (((string)de.Key) == defKey && def.Loaded == true && def.ActiveFileName != filePath)
                            {
                                // Example: if plan plus separator plus Layout1 is held by a loaded
                                // definition of another file, the keys tried are plan_1 plus
                                // separator plus Layout1, then plan_2, and so on until an unused
                                // key is found.
                                int i = 0;
                                // just keep geting a new key until we have one that is open
                                do
                                {
                                    i++;
                                    defKey = Path.GetFileNameWithoutExtension(filePath) + "_" + i +
                                        LocalResources.GetString("IDS_SHEETKEYSEPARATOR") + selectedItem.Name;
                                } while (defTypeDict.Contains(defKey) == true);
                                break; // since we just changed the file out from under the attachments we will not bump into it anyway.
                            }
                        }

                        // If the key already exists, the new definition is not added and the
                        // existing entry is reused, because the worker looks up the definition by
                        // defKey.
                        if (defTypeDict.Contains(defKey) == false)
                        {
                            defTypeDict.SetAt(defKey, definition);
                            trans.AddNewlyCreatedDBObject(definition, true);
                        }
                    }
                    #endregion

                    // DGN also asks whether to use master or sub units, defaulting to Master, and
                    // stores the answer on the item before attaching. A non-OK answer abandons the
                    // attach.
                    if (definitionType == typeof(DgnDefinition))
                    {
                        PromptKeywordOptions pko = new PromptKeywordOptions("\n" +
                            LocalResources.GetString("IDS_MASTER_SUB_PROMPT"), "Master Sub");
                        pko.Keywords.Default = "Master";

                        PromptResult pr2 = ed.GetKeywords(pko);
                        if (PromptStatus.OK != pr2.Status)
                        {
                            return false;
                        }
                        ((DgnUnderlayItem)selectedItem).UseMasterUnits = (pr2.StringResult == "Master");
                    }

                    // Origin, a unit scale and zero rotation are the starting values. The item's
                    // units and extents drive the dimension message and the conversion factor in
                    // the worker's scale step.
                    UnderlayAttachDlgParameters parms = new UnderlayAttachDlgParameters(true, true, true, true,
                        Point3d.Origin, new Scale3d(1.0), 0.0,
                        fileName, defKey, selectedItem.Units, selectedItem.Extents);
                    ObjectId itemId = UnderlayAttachWorker(parms,
                        referenceType, definitionType);
                    // A null id means the user cancelled in the jig; execution then falls through
                    // the finally block, tryAgain is false, and false is returned.
                    if (!itemId.IsNull)
                    {
                        return true;
                    }
                }
                catch (Autodesk.AutoCAD.Runtime.Exception ex)
                {
                    // UserBreak is silent. A broken-reference error prints a message and ends the
                    // attempt, while other errors print a message and retry from the file prompt.
                    if (ex.ErrorStatus != ErrorStatus.UserBreak)
                    {
                        string message;

                        if ((int)ex.ErrorStatus == ReturnCodes.IDS_ERROR_UNDERLAY_BROKEN_REFERENCE_EXCEPTION)
                        {
                            message = string.Format(LocalResources.GetString("ERR_ITEMEMPTY"), displayName);
                        }
                        else
                        {
                            message = string.Format(LocalResources.GetString("ERR_CANTOPENUNDERLAY_CMDLINE"),
                                displayName);
                            tryAgain = true;
                        }
                        Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                            message + "\n");
                    }
                }
                finally
                {
                    // Every item from the last GetSheets call is disposed however the attempt
                    // ended, including the selected item once the worker has used it.
                    if (items != null)
                    {
                        for (int i = 0; i < items.Length; i++)
                        {
                            items[i].Dispose();
                        }
                    }
                }
            } while (tryAgain);
            return false;
        }

        static PromptAttachResult AttachDialog(string file, UnderlayHost host,
            UnderlayFileDescriptor desc, ref UnderlayAttachDlgSettings settings)
        {
            // A caller-supplied file locks the dialog's file controls; a null file means the user
            // chooses one below.
            bool disableFileControls = (file != null);

            // file types
            Type referenceType = desc.ReferenceType;
            Type definitionType = desc.DefinitionType;
            string displayName = desc.DisplayName;
            UnderlayItem[] items = null;
            try
            {
                //Allow the user to enter a file or use what was passed in
                if (file == null)
                {
                    PromptOpenFileOptions options = new PromptOpenFileOptions(
                       string.Format(LocalResources.GetString("IDS_GETFILECMDLINEPROMPT"), displayName));
                    options.DialogName = displayName + "openDialog";
                    options.DialogCaption = string.Format(LocalResources.GetString("ID_OPENFILEDIA_TITLE"), displayName);
                    options.Filter = desc.FileFilter;

                    PromptFileNameResult result = null;
                    // The file prompt repeats until GetSheets returns a non-null array. Cancelling
                    // the file prompt returns an empty PromptAttachResult.
                    while (items == null)
                    {
                        result = Application.DocumentManager.MdiActiveDocument.Editor.GetFileNameForOpen(options);
                        if (result.Status != PromptStatus.OK)
                        {
                            return new PromptAttachResult();
                        }
                        file = result.StringResult;
                        items = AttachUnderlayDialog.GetSheets(file, host, desc, false, true);
                    }
                }
                else
                {
                    // A supplied file is not re-prompted; if GetSheets returns null, the attach
                    // ends with an empty result.
                    items = AttachUnderlayDialog.GetSheets(file, host, desc, false, true);
                    if (items == null)
                    {
                        return new PromptAttachResult();
                    }
                }

                #region Save to the database?

                // This outer transaction wraps the worker's own transaction. The attach persists
                // only if both commit, and every early return below disposes it uncommitted.
                Transaction trans = Application.DocumentManager.MdiActiveDocument.
                    TransactionManager.StartTransaction();
                using (trans)
                {
                    using (AttachUnderlayDialog myDialog = new AttachUnderlayDialog(host, items, desc))
                    {
                        myDialog.IncomingFile = file;
                        // Copied to a local because a ref parameter cannot be captured by the
                        // anonymous Load handler.
                        UnderlayAttachDlgSettings nonRefSettings = settings;
                        myDialog.Load += delegate(object sender, EventArgs e)
                        {
                            // The initial state is applied in Load, once the dialog's controls
                            // exist.
                            myDialog.SetInitialState(nonRefSettings, disableFileControls);
                        };

                        DialogResult result = Application.ShowModalDialog(myDialog);
                        if (result != DialogResult.OK)
                        {
                            return new PromptAttachResult();
                        }

                        ObjectId underlayId = ObjectId.Null;
                        try
                        {
                            // myDialog.Result supplies the definition key and the prompt flags.
                            // The worker's lookup needs a definition under that key to be present
                            // inside this transaction.
                            underlayId = UnderlayAttachWorker(myDialog.Result,
                                referenceType, definitionType);
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception ex)
                        {
                            // Errors go to a message box rather than the command line, choosing
                            // between the empty-item and cannot-open messages by error status.
                            if (ex.ErrorStatus != ErrorStatus.UserBreak)
                            {
                                string description;
                                if ((int)ex.ErrorStatus ==
                                    ReturnCodes.IDS_ERROR_UNDERLAY_BROKEN_REFERENCE_EXCEPTION)
                                {
                                    description = string.Format(
                                        LocalResources.GetString("ERR_ITEMEMPTY"),
                                        desc.DisplayName);
                                }
                                else
                                {
                                    description = string.Format(
                                        LocalResources.GetString("ERR_CANTOPENUNDERLAY"),
                                        desc.DisplayName);
                                }
                                MessageBox.Show(null, description, string.Format(
                                    LocalResources.GetString("IDS_ATTACHDIALOGTITLE"),
                                    desc.DisplayName), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            // Any AutoCAD exception, including UserBreak, ends the attach with an
                            // empty result and no commit.
                            return new PromptAttachResult();
                        }

                        // did it make it ok
                        if (underlayId.IsNull)
                        {
                            return new PromptAttachResult();
                        }

                        // save off our settings - an underlay has been attached now
                        settings = myDialog.Settings;

                        // now commit the transaction
                        trans.Commit();
                        // Settings are saved before this point, so a failed attach never
                        // overwrites the caller's stored settings.
                        return new PromptAttachResult(underlayId);
                    }
                }
                #endregion

            }
            finally
            {
                if (items != null)
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        items[i].Dispose();
                    }
                }
            }
        }

        #region Dwf Commands

        // attach DWF
        public static PromptAttachResult AttachDwf(string file)
        {
            // Throws an OperationOnMdiThreadOnly error when called from application context, since
            // the attach prompts through the active document's editor and transactions.
            if (Application.DocumentManager.IsApplicationContext == true)
            {
                Autodesk.AutoCAD.Runtime.Interop.ThrowExceptionForErrorStatus((int)ErrorStatus.OperationOnMdiThreadOnly);
            }
            return AttachDialog(file, UnderlayHost.DwfHost, m_DwfFileDesc, ref m_dwfAttachSettings);
        }

        [CommandMethod("AcUnderlayCommands", "DWFATTACH",
           "DWFATTACH", CommandFlags.Modal, "DWFATTACH")]
        public static void DwfAttach()
        {
            // The dialog command ignores the returned result; its lasting effect is the attached
            // underlay and the updated m_dwfAttachSettings.
            AttachDialog(null, UnderlayHost.DwfHost, m_DwfFileDesc, ref m_dwfAttachSettings);
        }

        /// <summary>
        /// Opens the transaction that AttachCmdLine uses as TopTransaction and commits it only on
        /// success. Otherwise disposal discards any definition stored during the attempt.
        /// </summary>
        [CommandMethod("AcUnderlayCommands", "-DWFATTACH",
                   "-DWFATTACH", CommandFlags.Modal, "DWFATTACHCMDLINE")]
        public static void DwfAttachCmdLine()
        {
            // IDS_SHEET supplies the word for a DWF item in the item prompts and messages.
            string definitionFileDependentItemName = LocalResources.GetString("IDS_SHEET");
            UnderlayHost host = UnderlayHost.DwfHost;
            using (Transaction trans =
                Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                if (AttachCmdLine(host, definitionFileDependentItemName, m_DwfFileDesc) == true)
                {
                    trans.Commit();
                }
            }
        }

        // clip a dwf
        [CommandMethod("AcUnderlayCommands", "DWFCLIP",
            "DWFCLIP", CommandFlags.UsePickSet, "DWFCLIP")]
        public static void DwfClip()
        {
            // Element 0 always exists. ObjectId.Null there means no matching underlay was picked,
            // and the clip is skipped.
            ObjectId id = GetClipSelection(m_DwfFileDesc.ReferenceType)[0];
            if (id != ObjectId.Null)
            {
                ClipCmd clipCmd = new ClipCmd();
                clipCmd.Execute(id, m_DwfFileDesc.DisplayName);
            }
        }

        /// <summary>
        /// Both the DWFADJUST and -DWFADJUST names run this same command-line handler; neither
        /// opens a dialog.
        /// </summary>
        [CommandMethod("AcUnderlayCommands", "DWFADJUST",
            "DWFADJUST", CommandFlags.UsePickSet, "DWFADJUSTCMDLINE")]
        [CommandMethod("AcUnderlayCommands", "-DWFADJUST",
            "-DWFADJUST", CommandFlags.UsePickSet, "DWFADJUSTCMDLINE")]
        public static void DwfAdjustCmdLine()
        {
            AdjustCmdLn(m_DwfFileDesc.DisplayName, m_DwfFileDesc.ReferenceType);
        }

        [CommandMethod("AcUnderlayCommands", "DWFLAYERS",
            "DWFLAYERS", CommandFlags.UsePickSet, "DWFLAYERS")]
        public static void DwfLayers()
        {
            // Layer selection is single, so element 0 is the only id; Null skips the command.
            ObjectId id = GetLayersSelection(m_DwfFileDesc.ReferenceType)[0];
            if (id != ObjectId.Null)
            {
                LayersCmd layersCmd = new LayersCmd();
                layersCmd.Execute(id, m_DwfFileDesc.DisplayName);
            }
        }
        #endregion // Dwf Commands

        #region Dgn Commands
        /// <summary>
        /// Attaches a Dgn through the attach dialog.  If no file is provided, the user is prompted for one.
        /// </summary>
        /// <param name="file">A dgn file to attach.</param>
        /// <returns>Returns the result holding the id of the newly attached object.</returns>
        public static PromptAttachResult AttachDgn(string file)
        {
            // Same application-context guard as AttachDwf, raised before any dialog or prompt is
            // shown.
            if (Application.DocumentManager.IsApplicationContext == true)
            {
                Autodesk.AutoCAD.Runtime.Interop.ThrowExceptionForErrorStatus((int)ErrorStatus.OperationOnMdiThreadOnly);
            }
            return AttachDialog(file, UnderlayHost.DgnDocHost, m_DgnFileDesc, ref m_dgnAttachSettings);
        }

        // attach DGN
        [CommandMethod("AcUnderlayCommands", "DGNATTACH",
            "DGNATTACH", CommandFlags.Modal, "DGNATTACH")]
        [FileExistsCondition("acdgnio.dbx")]
        public static void DgnAttach()
        {
            // The dialog result is discarded; any attachment persists only through the commit
            // inside AttachDialog.
            AttachDialog(null, UnderlayHost.DgnDocHost, m_DgnFileDesc, ref m_dgnAttachSettings);
        }

        [CommandMethod("AcUnderlayCommands", "-DGNATTACH",
            "-DGNATTACH", CommandFlags.Modal, "DGNATTACHCMDLINE")]
        [FileExistsCondition("acdgnio.dbx")]
        public static void DgnAttachCmdLine()
        {
            // DGN items are called models in the prompts, so IDS_MODEL replaces the sheet wording
            // used by DWF and PDF.
            string definitionFileDependentItemName = LocalResources.GetString("IDS_MODEL");
            UnderlayHost host = UnderlayHost.DgnDocHost;
            using (Transaction trans =
                Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                // Commits only when AttachCmdLine reports success; a false result leaves the
                // transaction to be disposed uncommitted.
                if (AttachCmdLine(host, definitionFileDependentItemName, m_DgnFileDesc) == true)
                {
                    trans.Commit();
                }
            }
        }

        // clip a dgn
        [CommandMethod("AcUnderlayCommands", "DGNCLIP",
            "DGNCLIP", CommandFlags.UsePickSet, "DGNCLIP")]
        public static void DgnClip()
        {
            // ObjectId.Null means the selection was cancelled or the wrong type, and clipping is
            // skipped.
            ObjectId id = GetClipSelection(m_DgnFileDesc.ReferenceType)[0];
            if (id != ObjectId.Null)
            {
                ClipCmd clipCmd = new ClipCmd();
                clipCmd.Execute(id, m_DgnFileDesc.DisplayName);
            }
        }

        /// <summary>
        /// Both names share one handler that adjusts fade, contrast or monochrome on the selected
        /// DGN references.
        /// </summary>
        [CommandMethod("AcUnderlayCommands", "DGNADJUST",
            "DGNADJUST", CommandFlags.UsePickSet, "DGNADJUSTCMDLINE")]
        [CommandMethod("AcUnderlayCommands", "-DGNADJUST",
            "-DGNADJUST", CommandFlags.UsePickSet, "DGNADJUSTCMDLINE")]
        public static void DgnAdjustCmdLine()
        {
            AdjustCmdLn(m_DgnFileDesc.DisplayName, m_DgnFileDesc.ReferenceType);
        }

        [CommandMethod("AcUnderlayCommands", "DGNLAYERS",
            "DGNLAYERS", CommandFlags.UsePickSet, "DGNLAYERS")]
        public static void DGNLayers()
        {
            // Only the first id is used, and Null skips the layers command.
            ObjectId id = GetLayersSelection(m_DgnFileDesc.ReferenceType)[0];
            if (id != ObjectId.Null)
            {
                LayersCmd layersCmd = new LayersCmd();
                layersCmd.Execute(id, m_DgnFileDesc.DisplayName);
            }
        }
        #endregion

        #region Pdf Commands

        /// <summary>
        /// Attaches a Pdf through the attach dialog.  If no file is provided, the user is prompted for one.
        /// </summary>
        /// <param name="file">A pdf file to attach.</param>
        /// <returns>Returns the result holding the id of the newly attached object.</returns>
        public static PromptAttachResult AttachPdf(string file)
        {
            // Same guard as the other public attach entry points: application context raises
            // OperationOnMdiThreadOnly.
            if (Application.DocumentManager.IsApplicationContext == true)
            {
                Autodesk.AutoCAD.Runtime.Interop.ThrowExceptionForErrorStatus((int)ErrorStatus.OperationOnMdiThreadOnly);
            }
            return AttachDialog(file, UnderlayHost.PdfHost, m_PdfFileDesc, ref m_pdfAttachSettings);
        }

        // attach dialog
        [CommandMethod("AcUnderlayCommands", "PDFATTACH",
            "PDFATTACH", CommandFlags.Modal, "PDFATTACH")]
        [FileExistsCondition("PDFNetC.dll")]
        public static void PdfAttach()
        {
            // Passes the PDF descriptor and settings by ref, so a successful attach updates
            // m_pdfAttachSettings.
            AttachDialog(null, UnderlayHost.PdfHost, m_PdfFileDesc, ref m_pdfAttachSettings);
        }

        //attach via CmdLn:
        [CommandMethod("AcUnderlayCommands", "-PDFATTACH",
            "-PDFATTACH", CommandFlags.Modal, "PDFATTACHCMDLINE")]
        [FileExistsCondition("PDFNetC.dll")]
        public static void PdfAttachCmdLine()
        {
            // For PDF, AttachCmdLine replaces the item prompt, list prompt and no-match message
            // with native page strings, so this sheet wording does not reach those three messages.
            string definitionFileDependentItemName = LocalResources.GetString("IDS_SHEET");
            UnderlayHost host = UnderlayHost.PdfHost;
            using (Transaction trans =
                Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                // Success means a reference was appended; only then does the outer transaction
                // keep the stored definition.
                if (AttachCmdLine(host, definitionFileDependentItemName, m_PdfFileDesc) == true)
                {
                    trans.Commit();
                }
            }
        }

        // clip a pdf
        [CommandMethod("AcUnderlayCommands", "PDFCLIP",
            "PDFCLIP", CommandFlags.UsePickSet, "PDFCLIP")]
        [FileExistsCondition("PDFNetC.dll")]
        public static void PdfClip()
        {
            // Element 0 is always present; Null skips the clip command.
            ObjectId id = GetClipSelection(m_PdfFileDesc.ReferenceType)[0];
            if (id != ObjectId.Null)
            {
                ClipCmd clipCmd = new ClipCmd();
                clipCmd.Execute(id, m_PdfFileDesc.DisplayName);
            }
        }

        /// <summary>
        /// Both the dash and plain names map to the same command-line adjustment handler.
        /// </summary>
        [CommandMethod("AcUnderlayCommands", "-PDFADJUST",
            "-PDFADJUST", CommandFlags.UsePickSet, "PDFADJUSTCMDLINE")]
        [CommandMethod("AcUnderlayCommands", "PDFADJUST",
            "PDFADJUST", CommandFlags.UsePickSet, "PDFADJUSTCMDLINE")]
        [FileExistsCondition("PDFNetC.dll")]
        public static void PdfAdjustCmdLine()
        {
            AdjustCmdLn(m_PdfFileDesc.DisplayName, m_PdfFileDesc.ReferenceType);
        }

        [CommandMethod("AcUnderlayCommands", "PDFLAYERS",
            "PDFLAYERS", CommandFlags.UsePickSet, "PDFLAYERS")]
        [FileExistsCondition("PDFNetC.dll")]
        public static void PdfLayers()
        {
            // Null at element 0 means nothing valid was picked, so no layers command runs.
            ObjectId id = GetLayersSelection(m_PdfFileDesc.ReferenceType)[0];
            if (id != ObjectId.Null)
            {
                LayersCmd layersCmd = new LayersCmd();
                layersCmd.Execute(id, m_PdfFileDesc.DisplayName);
            }
        }

        #endregion // Pdf commands

        #region PDF helper method

        /// <summary>
        /// Loads a string by numeric ID from a native resource module found by name. The PDF
        /// prompts use it instead of LocalResources.
        /// </summary>
        private static string getExtensionString(int id)
        {
            // The module handle is looked up on each call, not cached, so each PDF prompt repeats
            // the lookup.
            IntPtr mod = UnmanagedResource.GetResourceHandle("Acad2009X2Res.dll");
            return UnmanagedResource.LoadString(mod, id);
        }

        #endregion
    }
}
