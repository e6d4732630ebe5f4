/*
 * Entry point: it activates LightWeightConfiguration with 1, runs the Test form until that form
 * closes, then disposes the configuration.
 */
using System;
using System.Windows.Forms;

namespace LightWeightComponent
{
    static class Program
    {
        /// <summary>
        /// 해당 응용 프로그램의 주 진입점입니다.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            LightWeightConfiguration.Activate(1);

            Application.Run(new Test());

            LightWeightConfiguration.Dispose();
        }
    }
}
