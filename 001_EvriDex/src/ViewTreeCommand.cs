using System;
using ActiproSoftware.UIStudio.Bar;
using PdeManager;
using PdeDeviceLib;
using PdeUtilities;
namespace EvriDex
{
    public class ViewTreeCommand : BarButtonCommand
    {
        public ViewTreeCommand(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {
        }

        protected override void OnClick(BarCommandLinkEventArgs e)
        {

            DeviceOperations op = DeviceOperations.TREE_VIEW;
            PdeDeviceKey key = new PdeDeviceKey(65533, -1);
            key.PdeDevType = PdeDeviceTypes.UnknownDevice;
            key.DeviceFamily = PdeDeviceFamily.None;
            key.PciDeviceId = -1;
            try
            {
                PecFormManager.Mgr.DeviceOperationSelected(key, op, DeviceOperationUtil.GetOperationString(op), PdeDeviceAccessMode.READ, null);

            }
            catch (Exception ex)
            {
                PdeLogHandler.logger.logError("Error Opening Device File", ex);
            }
        }
    }

}
