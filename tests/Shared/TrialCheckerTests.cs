using Devart.CodeCompare;
using Devart.Shell.Compare;
using Xunit;

namespace Devart.Tests.Shared
{
    [Collection("GlobalServices")]
    public class TrialCheckerTests
    {
        [Fact]
        public void TheRegisteredTrialCheckerRefusesTheGatedFeatures()
        {
            // As the hosts do: the checker type comes from CodeCompareUtils and is resolved from the
            // shared container; it reads the licence of the product info CodeCompareUtils makes.
            if (!GlobalServices.ServiceProvider.CanResolve(typeof(ITrialChecker)))
                GlobalServices.ServiceProvider.Add(typeof(ITrialChecker), CodeCompareUtils.GetTrialCheckerType());
            ITrialChecker checker = GlobalServices.ServiceProvider.Resolve<ITrialChecker>();

            Assert.False(checker.CheckTrial(false));

            AboutFormInitParameters about = AboutFormInitParameters.FromProductInfo(CodeCompareUtils.CreateProductInfo());
            Assert.Equal(0, about.Reserved1);
            Assert.Null(about.AdditionalInfo);
        }
    }
}
