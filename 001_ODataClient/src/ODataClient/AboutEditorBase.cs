/*
 * Design-time property editor: when invoked, it reads the license state and serial number, builds
 * a query-string URL from them and a machine node id, opens that URL through the shell, and
 * returns a fixed product string as the property's value. GetEditStyle offers the modal button
 * only when a component instance is being edited.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Runtime.InteropServices;

namespace ODataClient {

	[ComVisible(false)]
	public class AboutEditorBase : UITypeEditor {
	  public object OpenAboutPage(int productCode, ITypeDescriptorContext context, IServiceProvider provider, object value) {
	    int licenseState = 0;
	    string serialNumber = null;
	    try {
	      // Any exception from the license lookup is swallowed, so licenseState stays 0 and
	      // serialNumber stays null.
	      serialNumber = LicenseHelper.GetLicenseInfo(productCode, null, ref licenseState, ref serialNumber, false);
	    } catch (Exception) {
	    }
	    // The state is turned into a letter offset from 'A', so state 0 gives 'A' and state 2
	    // gives 'C'.
	    char code = (char)('A' + licenseState);
	    string url = String.Concat(new object[] {
	      "http://www.vendor.example/about/?prod=FAN17A",
	      "&code=",
	      code,
	      "&bld=6611&nodeid=",
	      MachineIdentity.GetNodeId(),
	      "&sno=",
	      serialNumber
	    });
	    Process.Start(url);
	    return "CData ADO.NET Provider for APIServer 2017 [Build 6611]";
	  }

	  public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
	    if (context != null && context.Instance != null) {
	      return UITypeEditorEditStyle.Modal;
	    }
	    return base.GetEditStyle(context);
	  }
	}
}
