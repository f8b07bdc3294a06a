using System.Reflection;
using System.Threading.Tasks;
using TalbeRia.GHSWizard.Models;
using TalbeRia.GHSWizard.Services;
using Xunit;

namespace TalbeRia.Tests.GHSWizard
{
    /// <summary>
    /// The texts LabelLinker puts on a generated label. LinkLabelToProduct writes them into the
    /// label document's fields, and the document (Controls) lays its layers out with WPF, so the
    /// texts are taken from the linker's own steps here.
    /// </summary>
    public class GhsLabelTests
    {
        private static string Text(LabelLinker linker, string step, Product product)
        {
            var method = typeof(LabelLinker).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            var result = method.Invoke(method.IsStatic ? null : linker, new object[] { product });
            return result as string ?? ((Task<string>)result).Result;
        }

        [Fact]
        public void LabelTextsCombineTheStatementsAndFillTheirPlaceholders()
        {
            using (var ghs = new GhsWizardTestContainer())
            {
                var linker = (LabelLinker)ghs.Resolve<IxtaVexLinker>();
                var sodiumHydroxide = ghs.Repository.GetProductById(3).Result;

                Assert.Equal("DANGER", Text(linker, "ExtractSignalWord", sodiumHydroxide));
                Assert.Equal("Causes severe skin burns and eye damage.<p:Break />", Text(linker, "ExtractHazardStatements", sodiumHydroxide));
                // P260 and P280 are set apart as runs, and so is P310 inside P301+P310.
                Assert.Equal(
                    "<p:Run>Do not breathe dust/fume/gas/mist/vapours/spray.</p:Run><p:Break />; " +
                    "<p:Run>Wear protective gloves/protective clothing/eye protection/face protection.</p:Run><p:Break />; " +
                    "IF SWALLOWED: <p:Run>Immediately call a POISON CENTER or doctor.</p:Run><p:Break />; " +
                    "IF IN EYES: Rinse cautiously with water for several minutes. Remove contact lenses, if present and easy to do. Continue rinsing.<p:Break />; " +
                    "Store locked up.<p:Break />; " +
                    "Dispose of contents/container to a licensed chemical waste contractor.<p:Break />;",
                    Text(linker, "ExtractPrecautionaryStatementsAsync", sodiumHydroxide));

                // A linker made just now, before its statements have loaded, sets the same runs apart.
                using (var later = new GhsWizardTestContainer(ghs))
                    Assert.Equal(Text(linker, "ExtractPrecautionaryStatementsAsync", sodiumHydroxide),
                        Text(new LabelLinker(later.Repository), "ExtractPrecautionaryStatementsAsync", sodiumHydroxide));

                // Without hazards the label says so.
                var water = Product.CreateNew();
                water.Name = "Water";
                water.SetCurrentLanguage(Language.Default).Wait();
                Assert.Equal("NO SIGNAL WORD", Text(linker, "ExtractSignalWord", water));
                Assert.Equal("No Hazard Statements", Text(linker, "ExtractHazardStatements", water));
                Assert.Equal("", Text(linker, "ExtractPrecautionaryStatementsAsync", water));
            }
        }
    }
}
