using System.Windows.Forms;

using LightWeightComponent;

namespace Delegates
{
    /// <summary>
    /// Mouse input for a lightweight control, with coordinates relative to that control.
    /// </summary>
    public delegate void LightWeightMouseEventHandler(object obj, MouseEventArgs e);

    /// <summary>
    /// Asks the hosting form to repaint the given control (null repaints the whole form).
    /// </summary>
    public delegate void LightWeightRefrshNotify(LightWeightControl lwc);

    public delegate void LightWeightPressEventHandler(object obj);

    public delegate void LightWeightSelectedEventHandler(object obj, int SelectedIndex);

    public delegate void LightWeightValueChangedEventHandler(object obj, int value);
}
