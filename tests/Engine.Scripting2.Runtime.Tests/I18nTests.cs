/*
 * Checks that a phrasebook made into a runtime module for one language lets a script call
 * plural-aware messages with named arguments and read plain messages as values.
 */
using Engine.Scripting2.I18N;
using Engine.Scripting2.Runtime.I18N;
using Xunit;

namespace Engine.Scripting2.Runtime.Tests;

public class I18nTests
{
    /// <summary>
    /// The count picks the plural branch and replaces #: count 1 gives "1 item" and count 3 gives
    /// "3 items"; the title has only a "*" template, which serves both languages here.
    /// </summary>
    private static readonly Phrasebook Phrases = new(new Dictionary<string, Phrase>
    {
        ["cartSummary"] = new("cartSummary", "items in the cart", new Dictionary<string, string>
        {
            ["en"] = "{name}, you have {count, plural, one {# item} other {# items}}",
            ["de"] = "{name}, du hast {count, plural, one {# Artikel} other {# Artikel}}",
        }),
        ["title"] = new("title", "page title", new Dictionary<string, string> { ["*"] = "Orders" }),
    });

    [Theory]
    [InlineData("en", "[\"Ann, you have 1 item\", \"Bo, you have 3 items\", \"Orders\"]")]
    [InlineData("de", "[\"Ann, du hast 1 Artikel\", \"Bo, du hast 3 Artikel\", \"Orders\"]")]
    public async Task AScriptTranslatesItsMessagesIntoTheChosenLanguage(string language, string expected)
    {
        const string script = "return [Phrases.cartSummary({name: 'Ann', count: 1}), Phrases.cartSummary({name: 'Bo', count: 3}), Phrases.title]";

        var printed = await Playground.Print(script, hostModules: ("Phrases", Phrases.ToRuntimeModule(language)));

        Assert.Equal(expected, printed);
    }
}
