/*
 * Checks the search layer against the loaded feed of 13 cards. It covers each numeric and text
 * operator, rows with missing values, matching all conditions versus any, the mapping from labels
 * to fields, and filling a Page from a row. xUnit builds a new instance for each test, so the
 * constructor loads the feed before every test. Ids turns one field, operator and key into a
 * single-condition search and returns the matching rows' i values sorted. Sorting lets results
 * compare equal regardless of the order Find returns them in.
 */
using System;
using System.Collections;
using System.Linq;
using gdSollaRio2;
using Xunit;

public class SearchTests : Gadget
{
    public SearchTests()
    {
        LoadFeed();
    }

    private static int[] Ids(string field, string operation, string key)
    {
        // The condition takes its data type from Page's map for the field.
        Search.SearchInfo si = new Search.SearchInfo(key, field, Page.GetDbType(field), operation, System.Windows.Forms.SortOrder.None);
        return Search.Find(new ArrayList { si }, true).Select(row => (int)row["i"]).OrderBy(i => i).ToArray();
    }

    [Fact]
    public void NumbersCompareWithEachOperation()
    {
        Assert.Equal(new[] { 1, 7, 9 }, Ids("t", "=", "0"));
        // Three rows have t equal to 0, so the other 10 of the 13 are unequal.
        Assert.Equal(10, Ids("t", "!=", "0").Length);
        Assert.Equal(new[] { 5, 7, 12 }, Ids("a", ">", "20"));
        Assert.Equal(new[] { 1, 10 }, Ids("a", "<", "12"));
        Assert.Equal(new[] { 5, 7, 12 }, Ids("r", "<=", "0"));
        Assert.Equal(new[] { 4, 11 }, Ids("f", ">=", "95"));
        Assert.Equal(new[] { 11 }, Ids("b", "=", "8"));
    }

    [Fact]
    public void MissingValuesNeverMatch()
    {
        // Card 4 has no APR and card 3 no fee.
        Assert.DoesNotContain(4, Ids("a", ">=", "0"));
        // A missing value fails even !=, although an absent APR is not 5.
        Assert.DoesNotContain(4, Ids("a", "!=", "5"));
        // Card 3's absent fee is stored as a negative number, which would pass < 1000 if compared
        // as a plain number, so Find must treat it as missing instead.
        Assert.DoesNotContain(3, Ids("f", "<", "1000"));
    }

    [Fact]
    public void TextComparesIgnoringCase()
    {
        Assert.Equal(new[] { 1, 3, 7, 9, 10, 13 }, Ids("e", "contains", "BANK"));
        Assert.Equal(new[] { 7, 9 }, Ids("e", "is", "summit bank"));
        // Only the two Summit Bank cards, 7 and 9, drop out, leaving 13 - 2 = 11, whatever the
        // case of the key.
        Assert.Equal(11, Ids("e", "is not", "Summit Bank").Length);
        Assert.Equal(new[] { 3, 10 }, Ids("n", "starts with", "discover"));
        Assert.Equal(new[] { 1, 7, 9 }, Ids("n", "ends with", "VISA"));
    }

    [Fact]
    public void NoFieldMatchesEveryRowAndAnyNeedsOne()
    {
        // An empty key with no field or operator places no limit on the rows.
        Assert.Equal(13, Ids(null, null, "").Length);

        ArrayList both = new ArrayList {
            new Search.SearchInfo("0", "t", Search.DataType.Int, "=", System.Windows.Forms.SortOrder.None),
            new Search.SearchInfo("Summit Bank", "e", Search.DataType.String, "is", System.Windows.Forms.SortOrder.None) };
        // With true every condition must hold: t = 0 gives 1, 7 and 9, and Summit Bank gives 7 and
        // 9, so both hold for 2 rows. With false any condition is enough, giving the union 1, 7
        // and 9, which is 3 rows.
        Assert.Equal(2, Search.Find(both, true).Length);
        Assert.Equal(3, Search.Find(both, false).Length);
    }

    [Fact]
    public void PageMapsLabelsToFields()
    {
        Assert.Equal("b", Page.GetDbField("Reward"));
        Assert.Equal("Credit rating", Page.GetName("r"));
        Assert.Null(Page.GetName(null));
        Assert.Null(Page.GetName("x"));
        Assert.Equal(Search.DataType.Int, Page.GetDbType("t"));
        Assert.Equal(Search.DataType.Float, Page.GetDbType("f"));
        Assert.Equal(Search.DataType.String, Page.GetDbType("e"));
    }

    [Fact]
    public void SetPropertiesFillsACardFromItsRow()
    {
        // Cards 1, 2 and 11 have images too: each download must leave its connection free.
        foreach (int id in new[] { 1, 2, 11 })
        {
            Page card = new Page();
            // Select filters the typed table with an expression on i, and the [0] assumes that a
            // row with this id exists.
            card.SetProperties((cards.cRow)SamplePlugin.CardsDataset.c.Select("i = " + id)[0]);
            Assert.NotNull(card.Image);
        }
        Page card4 = new Page();
        card4.SetProperties((cards.cRow)SamplePlugin.CardsDataset.c.Select("i = 4")[0]);
        Assert.Equal("American Express", card4.CardType);
        Assert.Equal("Good", card4.CardRating);
        Assert.Equal("Hotel Stays", card4.Reward);
        // A missing APR is held as float.MinValue, while card 3 below shows that a missing fee is
        // held as a negative number.
        Assert.Equal(float.MinValue, card4.Apr);
        Assert.Equal(95f, card4.Fee);
        Assert.NotNull(card4.Image);

        Page card3 = new Page();
        card3.SetProperties((cards.cRow)SamplePlugin.CardsDataset.c.Select("i = 3")[0]);
        Assert.True(card3.Fee < 0);
        Assert.Null(card3.Image);
        Assert.Equal("Cash Back", card3.Reward);
    }
}
