/*
 * Exercises the insert, list, update and delete handlers of a running site over plain HTTP. Add
 * posts a task through InsertData.ashx and treats the response body as the new id, and Find
 * downloads the whole SelectData.ashx JSON array and scans it for that id. Every test creates its
 * own rows and looks them up by the returned id, so rows left by earlier runs or other tests
 * sharing the live database do not disturb the checks.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using Xunit;

namespace MvcApplication1.Tests
{
    //经 HTTP 调用 run.sh 启动的站点, 与日历页面相同
    public class HandlerTests
    {
        private static readonly HttpClient client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/DateHandle/") };

        private static string Get(string url)
        {
            // Blocks on the async calls, and EnsureSuccessStatusCode throws HttpRequestException
            // for any non-success status, which AddWithoutDatesStoresNothing depends on.
            HttpResponseMessage response = client.GetAsync(url).Result;
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().Result;
        }

        private static string Add(string name, string dates)
        {
            // The dates argument must carry its own leading "&": Add("x", "&start=A&end=B")
            // requests "InsertData.ashx?name=x&contents=c&start=A&end=B", while "" sends no start
            // or end at all.
            return Get("InsertData.ashx?name=" + Uri.EscapeDataString(name) + "&contents=c" + dates);
        }

        /// <summary>
        /// Gives null when no listed task has the id; each call fetches the full list again.
        /// </summary>
        private static JsonElement? Find(string id)
        {
            foreach (JsonElement task in JsonDocument.Parse(Get("SelectData.ashx")).RootElement.EnumerateArray())
                if (task.GetProperty("id").GetString() == id)
                    return task;
            return null;
        }

        [Fact]
        public void AddAnswersNewIdAndIsListed()
        {
            string id = Add("会议", "&start=2027-01-05T08:05:00&end=2027-01-05T09:00:00");
            Assert.True(Guid.TryParse(id, out _));
            JsonElement task = Find(id).Value;
            Assert.Equal("会议", task.GetProperty("title").GetString());
            Assert.Equal("会议", task.GetProperty("fullname").GetString());
        }

        [Fact]
        public void ListGivesDatesWithZerosAndNotAllDay()
        {
            // The "+" and %3A decode to a space and colons, so this checks that a "2027-01-05
            // 08:05:00" style input comes back in the "T"-separated form.
            JsonElement task = Find(Add("list", "&start=2027-01-05+08%3A05%3A00&end=2027-11-15+18%3A30%3A00")).Value;
            Assert.Equal("2027-01-05T08:05:00", task.GetProperty("start").GetString());
            Assert.Equal("2027-11-15T18:30:00", task.GetProperty("end").GetString());
            Assert.False(task.GetProperty("allDay").GetBoolean());
        }

        [Fact]
        public void ChangeStoresNewValues()
        {
            string id = Add("old", "&start=2027-01-05T08:00:00&end=2027-01-05T09:00:00");
            Get("UpdateData.ashx?id=" + id + "&name=new&contents=d&start=2027-02-10T10:30:00&end=2027-02-10T12:00:00");
            JsonElement task = Find(id).Value;
            Assert.Equal("new", task.GetProperty("title").GetString());
            Assert.Equal("2027-02-10T10:30:00", task.GetProperty("start").GetString());
            Assert.Equal("2027-02-10T12:00:00", task.GetProperty("end").GetString());
        }

        [Fact]
        public void DeleteRemovesOnlyThatRow()
        {
            string gone = Add("gone", "&start=2027-01-05T08:00:00&end=2027-01-05T09:00:00");
            string kept = Add("kept", "&start=2027-01-05T08:00:00&end=2027-01-05T09:00:00");
            Get("DeleteData.ashx?id=" + gone);
            Assert.Null(Find(gone));
            Assert.NotNull(Find(kept));
        }

        [Fact]
        public void AddWithoutDatesStoresNothing()
        {
            string name = Guid.NewGuid().ToString();
            Assert.ThrowsAny<HttpRequestException>(() => Add(name, ""));
            // No id is returned on failure, so the unique name is searched for as a substring of
            // the raw list body.
            Assert.DoesNotContain(name, Get("SelectData.ashx"));
        }
    }
}
