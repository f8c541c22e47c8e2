using System;
using System.Windows.Forms;
using System.Reflection;

namespace AudConfig
{
	/// <summary>
	/// AudCfgDialogHelper : the class is here to enable AudCfg dialogs to 
	/// function at the same window level as AutoCAD. That is, if a dialog
	/// is displayed with ShowInTaskBar == false, when the user clicks on
	/// the AutoCAD window, the dialog will automatically be hidden behind
	/// the AutoCAD window while not disappearing altogether. To get around
	/// this, ShowModalDialog static method of AcadApplication object must
	/// be called to display the dialog.
	/// </summary>
	internal class AudCfgDialogHelper
	{
		static bool inAcad = false;

		public AudCfgDialogHelper()
		{
		}

		//to set and get inAcad member variable
		public static bool InAcad{
			get{
				return inAcad;
			}
			set{
				inAcad = value;
			}
		}

		//called to actually display the form passed in.  Special treatment is
		//given if AudConfig is being run as an AutoCAD plug-in.
		public static DialogResult ShowDialog(Form formToShow){
			// InAcad has to be set before any dialog is shown; otherwise an ordinary modal dialog
			// is used.
			if(inAcad){
				return ShowAcadDialog(formToShow);
			}else{
				return formToShow.ShowDialog();
			}
		}

		//uses reflection to do the following:
		//1. get a reference to the acmgd assembly
		//2. call the static ShowModalDialog method of the
		//	 Autodesk.AutoCAD.ApplicationServices.Application object
		private static DialogResult ShowAcadDialog(Form formToShow){
			// Loads the host assembly by partial name so there is no compile-time reference; this
			// throws if the host is not present.
			Assembly acMgdAssy = Assembly.LoadWithPartialName("acmgd");
			Type[] types = acMgdAssy.GetTypes();
			foreach(Type type in types){
				//find the Application object
				if(type.ToString().Equals(
					"Autodesk.AutoCAD.ApplicationServices.Application"))
				{
					//find the ShowModalDialog method of the Application object
					//ShowModalDialog is a static method
					MethodInfo[] methods = type.GetMethods(BindingFlags.Static | 
						BindingFlags.Public);
					foreach(MethodInfo methodInfo in methods){
						// The first public static overload with this name is called with one
						// argument, so its signature must accept a single form.
						if(methodInfo.Name.Equals("ShowModalDialog")){
							//finally, call the ShowModalDialog
							formToShow.ShowInTaskbar = false;
							return (DialogResult)
								methodInfo.Invoke(null, new Object[] { formToShow });
						}
					}
				}
			}
			MessageBox.Show("Error attempting to display AutoCAD dialog.");
			// Abort is returned when the host method is not found, after the error message box.
			return DialogResult.Abort;
		}
	}
}
