using Xunit;

namespace RegParamCollect.Tests
{
    public class GenerateTest
    {
        [Fact]
        public void SampleRootGivesOneRowPerParameterWithRuleNumbers()
        {
            string root = RunProgram.CopySample();
            string output;

            Assert.Equal(0, RunProgram.Run(out output, root));

            string h = RunProgram.Read(root, RunProgram.ParamsH);
            Assert.Contains("{ \"gblDispTout\", \"Display Timeout\", 0x860,", h);
            Assert.Contains("{ \"gblKeyboardInject\", \"KeyboardInject\", 0x884,", h);
            Assert.Contains("{ \"sampleBeep\", \"Key Beep\", 0x8A0,", h);
            Assert.Contains("{ \"sampleTheme\", \"Theme\", 0x8A1,", h);
            Assert.Contains("{ \"sampleVolume\", \"Volume\", 0x8C3,", h);
            Assert.Equal(5, h.Split("  { \"").Length - 1);
        }
    }
}
