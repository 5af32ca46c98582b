namespace solroVo.WebDevHelper.Server.Tests
{
   using System;
   using System.Collections;
   using System.Diagnostics;
   using System.IO;
   using System.Net;
   using System.Threading;
   using System.Web.UI;
   using Xunit;

   /// <summary>
   /// Serves the sample site through start-site.sh on port 18080 for the tests, and stops the
   /// script's process group (nginx and fastcgi-mono-server4 with it) at the end.
   /// </summary>
   public sealed class SiteFixture : IDisposable
   {
      public const string Url = "http://127.0.0.1:18080/";

      private Process _script;

      public SiteFixture()
      {
         string folder = Path.GetDirectoryName(typeof(SiteFixture).Assembly.Location);
         ProcessStartInfo info = new ProcessStartInfo("setsid", "bash \"" + Path.GetFullPath(Path.Combine(folder, "../../../../start-site.sh")) + "\"");
         info.UseShellExecute = false;
         info.EnvironmentVariables["DEVINFO_PORT"] = "18080";
         _script = Process.Start(info);
         if (!WaitForPage())
         {
            Dispose();
            Assert.Fail("The sample site did not answer.");
         }
      }

      public void Dispose()
      {
         Process.Start("kill", "-TERM -- -" + _script.Id).WaitForExit();
         _script.WaitForExit(20000);
      }

      public static HttpWebResponse Get(string path)
      {
         HttpWebRequest request = (HttpWebRequest) WebRequest.Create(Url + path);
         request.CookieContainer = new CookieContainer();
         request.Timeout = 10000;
         return (HttpWebResponse) request.GetResponse();
      }

      public static object GetObject(string path)
      {
         using (HttpWebResponse response = Get(path))
         {
            return new ObjectStateFormatter().Deserialize(response.GetResponseStream());
         }
      }

      // The first request compiles the page, so the site gets a minute to answer.
      public static bool WaitForPage()
      {
         Stopwatch watch = Stopwatch.StartNew();
         while (watch.Elapsed.TotalSeconds < 60)
         {
            try
            {
               using (HttpWebResponse response = Get("Default.aspx"))
               {
                  return true;
               }
            }
            catch (WebException)
            {
               Thread.Sleep(500);
            }
         }
         return false;
      }
   }

   public sealed class DevInfoModuleTests : IClassFixture<SiteFixture>
   {
      [Fact]
      public void PageGetsMarkerCookie()
      {
         using (HttpWebResponse response = SiteFixture.Get("Default.aspx"))
         {
            Assert.Equal("[debug][trace][./]", response.Cookies[".DEVINFO"].Value);
         }
      }

      [Fact]
      public void CacheListsAndRemovesEntries()
      {
         SiteFixture.Get("Default.aspx").Close();

         ArrayList list = Assert.IsType<ArrayList>(SiteFixture.GetObject("DevInfo.Cache.axd"));
         Hashtable entries = new Hashtable();
         foreach (Triplet triplet in list)
         {
            entries[triplet.First] = triplet.Second + "=" + triplet.Third;
         }
         Assert.Equal("System.String=Hello from the sample site", entries["Greeting"]);
         Assert.Equal("System.Int32=42", entries["Count"]);

         Assert.Equal(true, SiteFixture.GetObject("DevInfo.Cache.axd?name=Count"));
         Assert.Equal(false, SiteFixture.GetObject("DevInfo.Cache.axd?name=Count"));
      }

      [Fact]
      public void AppRestartAnswersPairAndSiteComesBack()
      {
         // Mono unloads the application at once, without waiting for the request that asked for
         // it, so fastcgi-mono-server4 now and then loses that reply (then the restart is asked
         // again), and requests sent while it unloads get no answer (hence the pause).
         Pair pair = null;
         for (int i = 0; i < 5 && pair == null; i++)
         {
            try
            {
               pair = SiteFixture.GetObject("DevInfo.AppRestart.axd") as Pair;
            }
            catch (Exception)
            {
            }
            Thread.Sleep(1000);
            Assert.True(SiteFixture.WaitForPage(), "The site did not answer after the restart.");
         }
         Assert.NotNull(pair);
         Assert.Equal(true, pair.First);
         Assert.Equal(string.Empty, pair.Second);
      }
   }
}
