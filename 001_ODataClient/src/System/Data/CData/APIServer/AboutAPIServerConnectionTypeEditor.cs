/*
 * Concrete about-box editor for the connection's About property: it opens the about page with
 * product code 0 and returns the text OpenAboutPage produces.
 */
using System;
using System.ComponentModel;
using System.Data.CData.APIServer;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using ODataClient;

namespace System.Data.CData.APIServer {

	[ComVisible(false)]
	public class AboutAPIServerConnectionTypeEditor : AboutEditorBase {
	  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
	    return OpenAboutPage(0, context, provider, value);
	  }
	}
}
