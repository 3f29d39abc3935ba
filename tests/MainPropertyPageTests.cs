/*
 * Checks that MainPropertyPage, given the started plugin, applies its numeric field to
 * MaxNumberOfItems.
 */
using System.Windows.Forms;
using gdSollaRio2;
using Xunit;

public class MainPropertyPageTests : Gadget
{
    [Fact]
    public void ApplySetsTheNumberOfItemsShown()
    {
        SamplePlugin plugin = StartWith(null, null, "");
        MainPropertyPage page = new MainPropertyPage();
        IPropertyPage propertyPage = page;
        propertyPage.SetObjects(1, new object[] { plugin });
        // IsPageDirty follows COM: 1 (S_FALSE) while unchanged, 0 (S_OK) after an edit, and 1
        // again once Apply has run.
        Assert.Equal(1u, propertyPage.IsPageDirty());

        ((NumericUpDown)Find(page, "numItems")).Value = 3;
        Assert.Equal(0u, propertyPage.IsPageDirty());
        propertyPage.Apply();

        Assert.Equal(3, plugin.MaxNumberOfItems);
        Assert.Equal(5, Items<MainContentItem>(plugin).Length);
        Assert.Equal(1u, propertyPage.IsPageDirty());
    }
}
