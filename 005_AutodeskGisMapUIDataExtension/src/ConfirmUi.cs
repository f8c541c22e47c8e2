/*
 * Builds a delete question from the comma-joined names, the extension's name and the feature
 * source, then returns true only when the user answers Yes. The name lists must hold only strings,
 * or the array conversion throws. For example, joins "A" and "B" give "Delete A, B (join) from the
 * extension ...".
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Autodesk.Gis.Map.UI.DataExtension
{
    /// <summary>
    /// Asks the user to confirm a deletion; No is the default answer.
    /// </summary>
    public static class ConfirmUi
    {
        public static unsafe bool DeleteJoins(string sFeatureSource, MdfModel.Extension* pExtension, ArrayList joinNames)
        {
            return Confirm(String.Format("Delete {0} (join) from the extension {1} of {2}?",
                String.Join(", ", (string[])joinNames.ToArray(typeof(string))), MdfModel.Native.Data(pExtension).Name, sFeatureSource));
        }

        public static unsafe bool DeleteCalculatedProperties(string sFeatureSource, MdfModel.Extension* pExtension, ArrayList propertyNames)
        {
            return Confirm(String.Format("Delete {0} (calculated property) from the extension {1} of {2}?",
                String.Join(", ", (string[])propertyNames.ToArray(typeof(string))), MdfModel.Native.Data(pExtension).Name, sFeatureSource));
        }

        private static bool Confirm(string sQuestion)
        {
            // Button2 makes No the default, so pressing Enter answers No and the method returns
            // false.
            return DialogResult.Yes == MessageBox.Show(sQuestion, "Delete", MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
        }
    }
}
