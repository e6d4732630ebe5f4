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
    /// (null closes the box as Cancel/OK). Returns the texts of the boxes in order.
    /// </summary>
    public static List<string> AnswerMessages(Action action, Func<string, DialogResult?> answer = null)
    {
        var texts = new List<string>();
        var timer = new Timer { Interval = 100 };
        timer.Tick += delegate
        {
            foreach (Form form in Application.OpenForms)
            {
                string text = MessageText(form);
                if (text == null || !form.Visible) continue;
                texts.Add(text);
                DialogResult? result = answer == null ? null : answer(text);
                if (result.HasValue) form.DialogResult = result.Value; else form.Close();
                break;
            }
        };
        timer.Start();
        try { action(); }
        finally { timer.Stop(); timer.Dispose(); }
        return texts;
    }

    /// <summary>Pumps the message loop until condition holds; false after timeoutMs.</summary>
    public static bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
    {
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
