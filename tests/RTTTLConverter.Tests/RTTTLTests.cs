/*
 * Each test runs the converter's entry point on an RTTTL string, captures its console output, and
 * compares the lines with the expected C# method. Run is the shared helper; it swaps the global
 * Console.Out and restores it afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace RTTTLConverter.Tests
{
    // All tests stay in this one class, since they redirect Console.Out.
    public class RTTTLTests
    {
        // Starts the program as a user would, through its entry point, and returns the lines it wrote.
        private static string[] Run(params string[] args)
        {
            StringWriter output = new StringWriter();
            TextWriter original = Console.Out;
            // The finally block restores the real writer even when the program throws, so later
            // tests still print to the console.
            Console.SetOut(output);
            try {
                // Reflection wraps any exception the program throws in a
                // TargetInvocationException.
                Assembly.Load("RTTTLConverter").EntryPoint.Invoke(null, new object[] { args });
            }
            finally {
                Console.SetOut(original);
            }
            // Empty entries are dropped, so a run that prints nothing gives an empty array.
            return output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void ConvertsToneToPlayMethod()
        {
            // At b=120 a quarter note is 60000/120 = 500 ms; the eighth d# is 250, the dotted g is
            // 750, and the pause p becomes frequency 0.
            Assert.Equal(new[] {
                "public void PlayTune()",
                "{",
                "\tSounds.Tone(false, 1047, 500);",
                "\tSounds.Tone(false, 1245, 250);",
                "\tSounds.Tone(false, 440, 500);",
                "\tSounds.Tone(false, 1568, 750);",
                "\tSounds.Tone(false, 0, 1000);",
                "}" }, Run("Tune:d=4,o=6,b=120:c,8d#,a5,g.,2p,"));
            // The space and the "!" are left out of the method name.
            Assert.Equal("public void PlaySuperMario2()", Run("Super Mario 2!:d=4,o=6,b=120:c")[0]);
        }

        [Fact]
        public void PrintsUsageUnlessGivenOneArgument()
        {
            string[] usage = { "RTTTLConverter \"<rtttl tone>\"" };
            Assert.Equal(usage, Run());
            Assert.Equal(usage, Run("A:d=4,o=6,b=63:c", "more"));
        }

        [Fact]
        public void DefaultsSectionSetsDurationScaleAndBpm()
        {
            // At b=240 a quarter note is 250 ms, so the default eighth is 125.
            Assert.Equal(new[] {
                "public void PlayD()",
                "{",
                "\tSounds.Tone(false, 523, 125);",
                "\tSounds.Tone(false, 523, 250);",
                "}" }, Run("D:d=8,o=5,b=240:c,4c"));
        }

        [Fact]
        public void WarnsForScaleSeven()
        {
            // At b=63 a quarter note is 60000/63 ≈ 952.4 ms, printed as 952.
            Assert.Equal(new[] {
                "public void PlayW()",
                "{",
                "//Warning:  We may not support scales other than 5 or 6",
                "\tSounds.Tone(false, 1760, 952);",
                "}" }, Run("W:d=4,o=6,b=63:a7"));
        }

        [Fact]
        public void ThrowsForScaleOutsideFiveToEight()
        {
            TargetInvocationException e = Assert.Throws<TargetInvocationException>(() => Run("X:d=4,o=6,b=63:a9"));
            ApplicationException inner = Assert.IsType<ApplicationException>(e.InnerException);
            Assert.Equal("Bad scale value", inner.Message);
        }

        [Fact]
        public void PrintsNothingWithoutExactlyTwoColons()
        {
            Assert.Empty(Run("X:d=4,o=6,b=63"));
        }
    }
}
