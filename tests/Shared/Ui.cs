using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

// Forms and message loops share one UI: the tests of a part run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs a part's code as its program does and answers the message boxes it shows.</summary>
static class Ui
{
    /// <summary>Runs the private static Main of a part's Program class.</summary>
    public static void RunMain(string assembly, string programType)
    {
        MethodInfo main = Assembly.Load(assembly).GetType(programType, true)
            .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        try { main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { new string[0] }); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    /// <summary>The text of a message box (Mono shows it as a MessageBoxForm), or null for another form.</summary>
    public static string MessageText(Form form)
    {
        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
        return text == null ? null : (string)text.GetValue(form);
    }

    /// <summary>
    /// Runs action while a timer answers every message box it shows: answer picks the button
    /// (null closes the box as Cancel/OK). After the action it waits for expected boxes in all.
    /// Returns the texts of the boxes in order.
    /// </summary>
    public static List<string> AnswerMessages(Action action, Func<string, DialogResult?> answer = null, int expected = 0)
    {
        var texts = new List<string>();
        // A box stays open for a while after it is answered: each is answered once.
        var answered = new HashSet<Form>();
        var timer = new Timer { Interval = 100 };
        timer.Tick += delegate
        {
            foreach (Form form in Application.OpenForms)
            {
                string text = MessageText(form);
                if (text == null || !form.Visible || !answered.Add(form)) continue;
                texts.Add(text);
                DialogResult? result = answer == null ? null : answer(text);
                if (result.HasValue) form.DialogResult = result.Value; else form.Close();
                break;
            }
        };
        timer.Start();
        try
        {
            action();
            WaitFor(() => texts.Count >= expected);
        }
        finally { timer.Stop(); timer.Dispose(); }
        return texts;
    }

    /// <summary>
    /// Drops the pointer events of the virtual display (its pointer rests over the forms), so that
    /// a test's own mouse events are the only ones.
    /// </summary>
    class NoPointer : IMessageFilter
    {
        public bool PreFilterMessage(ref Message m) { return m.Msg >= 0x200 && m.Msg <= 0x20E || m.Msg == 0x2A1 || m.Msg == 0x2A3; }
    }

    [ThreadStatic] static bool pointerFiltered;

    static void FilterPointer()
    {
        if (!pointerFiltered) Application.AddMessageFilter(new NoPointer());
        pointerFiltered = true;
    }

    /// <summary>
    /// Sends a mouse event to a form's own handler (OnMouseDown, OnMouseMove or OnMouseUp): with
    /// the finger down, or as X's pointer moving with no button.
    /// </summary>
    public static void Mouse(Control form, string handler, int x, int y, MouseButtons button = MouseButtons.Left)
    {
        FilterPointer();
        form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(MouseEventArgs) }, null)
            .Invoke(form, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
    }

    /// <summary>A finger pressed and lifted at one point after holdMs.</summary>
    public static void Tap(Control form, int x, int y, int holdMs = 50)
    {
        Mouse(form, "OnMouseDown", x, y);
        Pause(holdMs);
        Mouse(form, "OnMouseUp", x, y);
    }

    /// <summary>A finger pressed at one point, moved to another in steps stepMs apart, and lifted there.</summary>
    public static void Drag(Control form, int x, int y, int toX, int toY, int steps = 10, int stepMs = 20)
    {
        Mouse(form, "OnMouseDown", x, y);
        for (int i = 1; i <= steps; i++)
        {
            Pause(stepMs);
            Mouse(form, "OnMouseMove", x + (toX - x) * i / steps, y + (toY - y) * i / steps);
        }
        Mouse(form, "OnMouseUp", toX, toY);
    }

    /// <summary>Lets the message loop run for ms.</summary>
    public static void Pause(int ms)
    {
        WaitFor(() => false, ms);
    }

    /// <summary>A private or protected field of an object, by name, from its class or a base class.</summary>
    public static T Field<T>(object obj, string name)
    {
        for (Type t = obj.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(obj);
        }
        throw new MissingFieldException(obj.GetType().Name, name);
    }

    /// <summary>
    /// Runs act once, from the message loop that is running then (a modal dialog's too), as soon
    /// as ready holds.
    /// </summary>
    public static void When(Func<bool> ready, Action act)
    {
        var timer = new Timer { Interval = 100 };
        timer.Tick += delegate
        {
            if (!ready()) return;
            timer.Stop();
            timer.Dispose();
            act();
        };
        timer.Start();
    }

    /// <summary>Pumps the message loop until condition holds; false after timeoutMs.</summary>
    public static bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
    {
        FilterPointer();
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.ElapsedMilliseconds > timeoutMs) return false;
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
        return true;
    }
}
