/*
 * Checks that MethodExecutor swallows an exception from the body it runs, returning default for a
 * typed call, and that later calls, even one nested inside another on the same executor and method
 * key, still run and return their value.
 */
using System;
using Lorvomex.MF.Reports.Common;
using Xunit;

namespace Lorvomex.MF.Reports.Tests.Common
{
    public class MethodExecutorTests
    {
        [Fact]
        public void ThrowingBody_GivesDefault_AndTheNextCallStillRuns()
        {
            var executor = new MethodExecutor<SettingsServiceMethod>();

            string failed = executor.ExecuteMethod<string>(() => throw new InvalidOperationException(), SettingsServiceMethod.GetPMFSetting, "Resolution");
            executor.ExecuteMethod(() => throw new InvalidOperationException(), SettingsServiceMethod.CanDocBuffor);
            int nested = executor.ExecuteMethod(() => executor.ExecuteMethod(() => 7, SettingsServiceMethod.GetSettingLengthOfRFID), SettingsServiceMethod.GetSettingLengthOfRFID);

            Assert.Null(failed);
            Assert.Equal(7, nested);
        }
    }
}
