/*
 * Toolbar button command whose click asks the shared form manager for the global error monitor
 * operation, passing a generic device key built fresh on each click, the operation's string form
 * and remote access mode.
 */
using System;
using ActiproSoftware.UIStudio.Bar;
using PdeManager;
using PdeDeviceLib;
using PdeUtilities;
namespace EvriDex
{
    public class ViewErrorsBarButtonCommand : BarButtonCommand
    {
        public ViewErrorsBarButtonCommand(string category, string name, string text, int imageIndex) 
            : base(category, name, text, imageIndex)
        {
        }

        protected override void OnClick(BarCommandLinkEventArgs e)
        {
           
            DeviceOperations op = DeviceOperations.GlobalErrorMon;
            PdeDeviceKey key = new PdeDeviceKey(65533, -1);
            key.PdeDevType = PdeDeviceTypes.PexGeneric;
            key.DeviceFamily = PdeDeviceFamily.GenericDeviceFamily;
            key.PciDeviceId = -1;
            try
            {
                PecFormManager.Mgr.DeviceOperationSelected(key, op, DeviceOperationUtil.GetOperationString(op), PdeDeviceAccessMode.REMOTE, null);

            }
            catch (Exception ex)
            {
                // Any exception from the manager is logged and not rethrown, so the click handler
                // returns normally.
                PdeLogHandler.logger.logError("Error Opening Device File", ex);
            }
        }
    }
}
