/*
 * Checks the rules of the pages that FullOutputRun copied into FullOutput/: heat statuses, each
 * kind of result page, and the summaries with their details. HeatStatus_FirstMatchingFlagWins
 * calls ComFunc.GetKumiStatus directly. Every other test parses one or two JSON pages through
 * FullOutputRun.Json and compares fields, lists and null entries.
 */
extern alias app;

using System.IO;
using System.Linq;
using app::DRANERIO.DRANERIO.Module;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// The rules of the pages that the full output wrote from the sample meet: the heat statuses, the
/// result pages of each kind and the summaries with their details.
/// </summary>
[Collection("program")]
public class PageRuleTests
{
    /// <summary>
    /// The parameter is unused, but requesting it makes the full output run and copy its files
    /// before any test here reads them.
    /// </summary>
    public PageRuleTests(FullOutputRun run)
    {
    }

    /// <summary>
    /// The rows show precedence. Kyogi "1" gives 確定 even with both hosts set. Kyogi "0" and kinou
    /// "2" give 入力中 with a kHost and RC済 without one. Kyogi "6" gives "" despite an rHost, and
    /// kumiwake "1" gives 組分中 with an rHost and 未組分 without one.
    /// </summary>
    [Theory]
    [InlineData("1", "2", "1", "PC1", "PC2", "2", "確定")]
    [InlineData("0", "2", "1", "PC1", "", "2", "入力中")]
    [InlineData("0", "2", "1", "", "", "2", "RC済")]
    [InlineData("7", "0", "1", "", "", "2", "審議中")]
    [InlineData("0", "1", "0", "PC1", "", "2", "RC入力中")]
    [InlineData("6", "0", "6", "", "PC2", "2", "")]
    [InlineData("0", "0", "0", "", "PC2", "1", "組分中")]
    [InlineData("0", "0", "0", "", "", "1", "未組分")]
    [InlineData("0", "0", "0", "", "", "2", "")]
    public void HeatStatus_FirstMatchingFlagWins(string kyogi, string kinou, string rollCall, string kHost, string rHost, string kumiwake, string status)
    {
        Assert.Equal(status, ComFunc.GetKumiStatus(kyogi, kinou, rollCall, kHost, rHost, kumiwake));
    }

    [Fact]
    public void TrackA_ShowsHeatsInBothOrders_CommentsAndTheBirthYear()
    {
        JObject page = FullOutputRun.Json("result/track/20260509_12-1-1-1-2-1-1-1_ResultTrackA.json");
        // ResultInfo "1" holds the heats in place order and "2" in lane order.
        Assert.Equal(new[] { "1組 確定", "2組 入力中" }, page["ResultInfo"]["1"].Select(h => (string)h["Status"]));
        JToken byPlace = page["ResultInfo"]["1"][0]["ResultList"], byLane = page["ResultInfo"]["2"][0]["ResultList"];
        Assert.Equal("1", (string)byPlace[0]["Jyuni"]);
        Assert.Equal(new[] { "2", "3", "4", "5", "6", "7" }, byLane.Select(r => (string)r["Lane"]));
        Assert.Equal("山田 太郎（98）", (string)byPlace[0]["KyogishaMei"]);
        // Single requires exactly one DNS row and one DQ row; only the DNS row gets DnsFlg "1".
        JToken dns = byLane.Single(r => (string)r["Comment"] == "DNS"), dq = byLane.Single(r => (string)r["Comment"] == "DQ");
        Assert.Equal(new[] { "1", "0" }, new[] { (string)dns["DnsFlg"], (string)dq["DnsFlg"] });
        Assert.Contains("DNS:欠場", (string)page["CommentSetsumei"]);
        Assert.Contains("DQ:失格", (string)page["CommentSetsumei"]);
        Assert.Equal("1", (string)page["ReactionTimeDispFlg"]);
        // This page has no merged records, so the list is null rather than empty.
        Assert.Equal(JTokenType.Null, page["RekidaiKyogiList"].Type);
    }

    [Fact]
    public void TrackA_RacesWithLaps_ShowTheLapsOfEachHeat_AndCombinedEventsTheirPoints()
    {
        JObject race = FullOutputRun.Json("result/track/20260509_12-3-6-1-2-3-3-1_ResultTrackA.json");
        JToken heats = race["ResultInfo"]["1"];
        Assert.Equal(new[] { "400m", "800m", "1200m" }, heats[0]["LapInfo"]["LapList"].Select(l => (string)l["Lap"]));
        // Only the first heat carries laps; the second, not yet grouped, has null LapInfo.
        Assert.Equal(JTokenType.Null, heats[1]["LapInfo"].Type);
        Assert.Equal("2組 組分中", (string)heats[1]["Status"]);
        Assert.Equal("0", (string)race["ReactionTimeDispFlg"]);

        JObject combined = FullOutputRun.Json("result/track/20260510_12-33-6-1-2-8-3-1_ResultTrackA.json");
        Assert.Equal("1", (string)combined["TokutenFlg"]);
        Assert.Equal("875", (string)combined["ResultInfo"]["1"][0]["ResultList"][0]["Tokuten"]);
        Assert.Equal("00:31.5", (string)combined["ResultInfo"]["1"][0]["LapInfo"]["LapList"][0]["Kiroku"]);
    }

    [Fact]
    public void TrackB_ShowsTeamsWithMembers_ButNoneForAbsentOrUngroupedTeams()
    {
        JObject page = FullOutputRun.Json("result/track/20260510_12-5-1-1-3-4-4-1_ResultTrackB.json");
        JToken heats = page["ResultInfo"]["1"];
        Assert.Equal(new[] { "1組 確定", "2組 RC済", "3組 未組分" }, heats.Select(h => (string)h["Status"]));
        // TeamOrder is "1" for the two grouped heats and "0" for the ungrouped one.
        Assert.Equal(new[] { "1", "1", "0" }, heats.Select(h => (string)h["TeamOrder"]));
        Assert.Equal(new[] { "A", "A", "B", "A" }, heats[0]["ResultList"].Select(r => (string)r["TeamTitle"]));
        Assert.All(heats[0]["ResultList"], team => Assert.Equal(4, team["TeamMember"].Count()));
        JToken absent = heats[1]["ResultList"].Single(r => (string)r["Comment"] == "DNS");
        // A team marked DNS has neither a title nor members.
        Assert.Equal(new[] { JTokenType.Null, JTokenType.Null }, new[] { absent["TeamTitle"].Type, absent["TeamMember"].Type });
        Assert.Equal("1", (string)absent["DnsFlg"]);
        Assert.All(heats[2]["ResultList"], team => Assert.Equal(JTokenType.Null, team["TeamMember"].Type));
    }

    [Fact]
    public void LeapA_ShowsEachOptionWithItsHeights_Attempts_TiesAndAbsence()
    {
        JObject page = FullOutputRun.Json("result/leap/20260509_12-7-6-1-2-5-5-1_ResultLeapA.json");
        // The ComboKey values name the ResultInfo properties: ResultInfo0 holds the heights and
        // ResultInfo1 the jump-off.
        Assert.Equal(new[] { "0", "1" }, page["ComboList"].Select(c => (string)c["ComboKey"]));
        JToken result = page["ResultInfo0"], jumpOff = page["ResultInfo1"];
        Assert.Equal(new[] { "1.85", "1.90", "1.95", "2.00", "2.05" }, result[0]["HeaderList"].Select(h => (string)h));
        JToken winner = result[0]["ResultList"]["1"][0];
        // There is one entry per header height; for example, "×○" is the third height, 1.95.
        Assert.Equal(new[] { "○", "○", "×○", "××○", "×××" }, winner["KirokuList"].Select(k => (string)k));
        JToken absent = result[0]["ResultList"]["1"].Single(r => (string)r["Comment"] == "DNS");
        Assert.Equal(new[] { "欠", "1" }, new[] { (string)absent["Biko"], (string)absent["DnsFlg"] });
        // The first two rows of the second group share a place, and only they are marked 同順位.
        Assert.Equal(new[] { "同順位", "同順位", "", "" }, result[1]["ResultList"]["1"].Select(r => (string)r["Biko"]));
        Assert.Equal(new[] { "2.05", "2.03" }, jumpOff[0]["HeaderList"].Select(h => (string)h));
        // The second jump-off group has no heights, so its header list is null.
        Assert.Equal(JTokenType.Null, jumpOff[1]["HeaderList"].Type);
    }

    [Fact]
    public void LeapBAndThrowing_ShowSixAttempts_TheQualifyingMark_TheFinalFlagAndTheMergedRecords()
    {
        JObject leap = FullOutputRun.Json("result/leap/20260510_12-9-1-1-2-6-6-1_ResultLeapB.json");
        Assert.EndsWith("通過記録 5m60", (string)leap["SubTitle"]);
        Assert.Equal("0", (string)leap["KeshoFlg"]);
        JToken heat = leap["ResultInfo"][0]["ResultList"]["1"];
        // Two athletes tie on 5.48 and both get 同順位. The last two rows have no mark, and the last
        // is absent (欠).
        Assert.Equal(new[] { "5.85", "5.61", "5.48", "5.48", "", "" }, heat.Select(r => (string)r["Kiroku"]));
        Assert.Equal(new[] { "", "", "同順位", "同順位", "", "欠" }, heat.Select(r => (string)r["Biko"]));

        JObject throwing = FullOutputRun.Json("result/throwing/20260510_12-11-6-1-2-7-7-2-1_ResultThrowing.json");
        Assert.Equal("1", (string)throwing["KeshoFlg"]);
        JToken first = throwing["ResultInfo"][0]["ResultList"]["1"][0];
        // Kiroku1 to Kiroku6 hold the six attempts, one per field.
        Assert.Equal(new[] { "15.80", "×" }, new[] { (string)first["Kiroku1"], (string)first["Kiroku6"] });
        Assert.Equal("GR,KR", (string)first["Comment"]);
        // Events 11 and 13 have their records merged into one list on this page.
        Assert.Equal(new[] { "11", "13" }, throwing["RekidaiKyogiList"].Select(k => (string)k["KyogiNo"]));
        Assert.Equal("2組 RC入力中", (string)throwing["ResultInfo"][1]["Status"]);
    }

    [Fact]
    public void Summaries_TellTheirStatus_AndLinkOnlyWhatHasResults()
    {
        var timerace = FullOutputRun.Json("timeraceshukei/TimeraceShukei.json")["TimeraceShukeiList"];
        // Only entries with status 集計済 get a link; 未確定 and 未集計 entries get "".
        Assert.Equal(new[] { "集計済", "集計済", "未確定", "未集計" }, timerace.Select(t => (string)t["Status"]));
        Assert.Equal(new[] { true, true, false, false }, timerace.Select(t => (string)t["Link"] != ""));
        Assert.EndsWith("_TimeraceTeamListB.html", (string)timerace[1]["Link"]);
        var konsei = FullOutputRun.Json("konseishukei/KonseiShukei.json")["KonseiShukeiList"];
        Assert.Equal(new[] { "集計中", "集計済" }, konsei.Select(t => (string)t["Status"]));
        var taikou = FullOutputRun.Json("taikoushukei/TaikouShukei.json")["TaikouShukeiList"];
        Assert.Equal(new[] { "集計済", "未集計", "集計中", "集計済" }, taikou.Select(t => (string)t["Status"]));
        Assert.Equal(new[] { true, false, true, true }, taikou.Select(t => (string)t["Link"] != ""));
        // No file starting with the Details value of an unlinked entry exists anywhere in
        // FullOutput, so detail pages are written only for entries that have results.
        Assert.All(timerace.Concat(taikou).Where(t => (string)t["Link"] == ""),
            t => Assert.Empty(Directory.GetFiles(FullOutputRun.Folder, t["Details"] + "_*", SearchOption.AllDirectories)));
    }

    [Fact]
    public void TeamContests_SkipTeamsWithoutPoints_AndShowBonusAndParticipationOnlyWhenGiven()
    {
        JObject byTeam = FullOutputRun.Json("taikoushukei/details/12-70-1_TaikouResult.json");
        JToken teams = byTeam["TaikouResultList"];
        // Teams appear in this order, with two-part names joined by <br>.
        Assert.Equal(new[] { "北山高<br>北部", "南川高<br>南部", "東野高<br>東部", "西浜高<br>西部" }, teams.Select(t => (string)t["Shozoku"]));
        Assert.Equal(new[] { "39", "30", "16.5", "7.5" }, teams.Select(t => (string)t["Tokuten"]));
        // Bonus and Sanka are "" for teams that were given none.
        Assert.Equal(new[] { "3", "", "1.5", "" }, teams.Select(t => (string)t["Bonus"]));
        Assert.Equal(new[] { "2", "2", "2", "" }, teams.Select(t => (string)t["Sanka"]));
        // The third team's per-event list holds null entries for its first two events.
        Assert.Equal(new[] { null, null, "6", "7" }, teams[2]["TaikouKirokuList"].Select(p => (string)p));
        Assert.Equal(4, byTeam["HeaderList"]["KyogiList"].Count());

        JToken byRegion = FullOutputRun.Json("taikoushukei/details/12-72-2_TaikouResult.json")["TaikouResultList"];
        Assert.Equal(new[] { "北部", "西部", "南部" }, byRegion.Select(t => (string)t["Shozoku"]));
        // In this page, a missing event value is an empty string rather than null.
        Assert.Equal("", (string)byRegion[0]["TaikouKirokuList"][2]);
        JObject byHome = FullOutputRun.Json("taikoushukei/details/12-73-3_TaikouResult.json");
        // The header's Shozoku label differs on this page, and the team column is filled from it.
        Assert.Equal("所属地", (string)byHome["HeaderList"]["Shozoku"]);
        Assert.Equal("北山市", (string)byHome["TaikouResultList"][0]["Shozoku"]);
    }

    [Fact]
    public void CombinedEvents_ShowEachDisciplineWithItsPoints_AndHideTheTotalOfAbsentAthletes()
    {
        JToken progress = FullOutputRun.Json("konseishukei/details/12-60_KonseiResult.json")["KonseiResultList"];
        // Each discipline shows the mark, then its points in parentheses after <br>; for example,
        // 14.52 scored 892, and NM scored 0.
        Assert.Equal("14.52<br>(892)", (string)progress[0]["KyogiKirokuList"][0]);
        Assert.Equal("NM<br>(0)", (string)progress[2]["KyogiKirokuList"][1]);
        // An athlete with a DNS discipline gets an empty total in this results page.
        Assert.Equal(new[] { "DNS", "" }, new[] { (string)progress[3]["KyogiKirokuList"][3], (string)progress[3]["Sougou"] });

        JObject done = FullOutputRun.Json("konseishukei/details/12-61_KonseiResult.json");
        JToken athletes = done["KonseiResultList"];
        Assert.Equal(new[] { "3620", "GR,KR" }, new[] { (string)athletes[0]["Sougou"], (string)athletes[0]["Comment"] });
        // In the finished contest, an absent athlete gets no total, comment DNS and DnsFlg "1".
        Assert.Equal(new[] { "", "DNS", "1" }, new[] { (string)athletes[2]["Sougou"], (string)athletes[2]["Comment"], (string)athletes[2]["DnsFlg"] });
        // Every discipline of that athlete reads DNS.
        Assert.All(athletes[2]["KyogiKirokuList"], mark => Assert.Equal("DNS", (string)mark));
        Assert.Contains("DNS:欠場", (string)done["CommentSetsumei"]);
    }
}
