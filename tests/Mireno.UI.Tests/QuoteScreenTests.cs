/*
 * Runs the MIRENO_UI program end to end. ProgramFixture starts ServiceForm once for the whole
 * class on an STA thread and turns each hybrisTabs message box into an entry in Messages. Tests
 * call MirenoCall from a separate thread, wait with Screen for the quote screen to load, and then
 * drive the screen on the UI thread through OnUi and Run. The test constructor closes leftover
 * screens and empties Messages first. Any mapping a test writes is removed in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Configuration;
using System.Reflection;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using HybrisConnect.Model;
using MIRENO;
using MIRENO.Model.UI;
using MIRENO_UI;
using MirenoClient;
using Xunit;

/// <summary>The program's own start: ServiceForm on an STA thread hosting IMirenoService.</summary>
public sealed class ProgramFixture : IDisposable
{
    /// <summary>
    /// Set on the UI thread before ready is signalled. Invoke through Host marshals work onto that
    /// thread.
    /// </summary>
    public ServiceForm Host;
    /// <summary>
    /// Concurrent, because ShowMessage fills it on the UI thread while tests read it on their own
    /// thread.
    /// </summary>
    public readonly ConcurrentQueue<string> Messages = new ConcurrentQueue<string>();
    readonly Thread ui;

    public ProgramFixture()
    {
        // Replaces the dialog with a recorder that answers OK, so no modal box blocks the UI
        // thread.
        hybrisTabs.ShowMessage = text => { Messages.Enqueue(text); return DialogResult.OK; };
        var ready = new ManualResetEventSlim();
        // Application.Run blocks this thread until Host closes. ready lets the constructor
        // continue once Host is assigned.
        ui = new Thread(() => { Host = new ServiceForm(); ready.Set(); Application.Run(Host); });
        // WinForms needs an STA thread, and the apartment state must be set before Start.
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        ready.Wait();
        // In the test host's app domain, Mono's first HttpUtility.UrlEncode swaps in the web
        // configuration and empties AppSettings (MIRENO_UI.exe keeps them), so once the host has
        // read its service settings they are swapped in early and put back.
        var own = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings;
        // Triggers the swap now, before any test runs.
        System.Web.HttpUtility.UrlEncode(" ");
        var live = ConfigurationManager.AppSettings;
        // AppSettings is a read-only NameValueCollection. Clearing the protected IsReadOnly flag
        // lets the exe's settings be written back into it.
        typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(live, false);
        foreach (KeyValueConfigurationElement setting in own) live[setting.Key] = setting.Value;
    }

    /// <summary>
    /// Invoke blocks until work has run on the UI thread and returns its result, cast back to T.
    /// </summary>
    public T OnUi<T>(Func<T> work) => (T)Host.Invoke(work);

    /// <summary>Waits for the open quote screen and for its first load to fill the tag list.</summary>
    public hybrisTabs Screen(Func<hybrisTabs, bool> loaded)
    {
        hybrisTabs screen = null;
        // Polls up to 200 times at 100 ms, about 20 seconds, and evaluates loaded on the UI
        // thread. If the screen opens but never loads, it is still returned when the polling ends.
        for (int i = 0; i < 200 && (screen == null || !OnUi(() => loaded(screen))); i++)
        {
            Thread.Sleep(100);
            screen = OnUi(() => Application.OpenForms.OfType<hybrisTabs>().FirstOrDefault());
        }
        Assert.NotNull(screen);
        return screen;
    }

    /// <summary>
    /// A client call runs on its own thread, as from another program: Mono's WCF client leaves a
    /// completed TransactionScope current on the calling thread.
    /// </summary>
    public static void Client(Action<MirenoCall> call)
    {
        Exception error = null;
        // An exception is kept and rethrown on the test thread after Join, so Client returns only
        // once the call has finished.
        var caller = new Thread(() => { try { call(new MirenoCall()); } catch (Exception e) { error = e; } });
        caller.Start();
        caller.Join();
        if (error != null) throw error;
    }

    /// <summary>
    /// The job starts on the UI thread, so its awaits resume there. Wait gives false after 20
    /// seconds and fails the assertion, and a faulted task throws from Wait.
    /// </summary>
    public void Run(Func<Task> job) => Assert.True(OnUi(job).Wait(TimeSpan.FromSeconds(20)));

    public void Dispose()
    {
        // Closing the main form on its own thread ends Application.Run. The join is capped at 10
        // seconds.
        Host.Invoke(new Action(Host.Close));
        ui.Join(TimeSpan.FromSeconds(10));
    }
}

public class QuoteScreenTests : IClassFixture<ProgramFixture>
{
    readonly ProgramFixture program;

    public QuoteScreenTests(ProgramFixture program)
    {
        this.program = program;
        // A screen left open by a failed test would make the next call wait on the "already open" box.
        program.OnUi(() => { foreach (var open in Application.OpenForms.OfType<hybrisTabs>().ToList()) open.Close(); return 0; });
        // Emptying the queue means Last, Single and IsEmpty see only this test's messages.
        while (program.Messages.TryDequeue(out _)) { }
    }

    [Fact]
    public void Import_through_the_client_submits_chosen_tags_and_records_the_mapping()
    {
        // A legacy-back-end service, used to read and then remove the mapping.
        var service = new Service(false);
        try
        {
            ProgramFixture.Client(c => c.ImportToHybris("Plant Room A"));
            var screen = program.Screen(s => s.lstTags.Items.Count > 0);
            Assert.Contains("AHU-1", program.OnUi(() => screen.lstTags.Items.OfType<TagEntity>().Select(t => t.TagName).ToList()));

            // An empty search only records a message.
            program.Run(() => { screen.txtSearch.Text = ""; return screen.SearchProjects(); });
            Assert.Equal("Please enter a project name to search.", program.Messages.Last());
            program.Run(() => { screen.txtSearch.Text = "Riverside%"; return screen.SearchProjects(); });
            program.Run(() => { screen.cmbProjects.SelectedIndex = 0; return screen.ChooseProject(); });
            program.Run(() =>
            {
                screen.cmbQuotes.SelectedIndex = 0;
                // Checks the first two tags before submitting.
                for (int i = 0; i < 2; i++) screen.lstTags.SetItemChecked(i, true);
                return screen.Submit();
            });

            // Legacy mappings are looked up by project name, so the id is empty.
            var mapping = service.GetQuoteMappingByProjectId("", "Plant Room A");
            Assert.Equal("PRJ-1002", mapping.HybrisProjectId);
            Assert.Equal("Q-5003", mapping.HybrisQuoteId);
            program.OnUi(() => { screen.Close(); return 0; });
        }
        finally
        {
            // Runs even when an assertion fails, so the next run starts without this mapping.
            service.RemoveQuoteMapping("Q-5003", "", "Plant Room A");
        }
    }

    [Fact]
    public void Export_through_the_client_lists_the_mapped_quotes_tags()
    {
        var service = new Service(false);
        // Presets a mapping so that exporting "Export Check" finds a quote to list.
        service.QuoteMappingUpdate("PRJ-1001", "Q-5002", "", true, "Harbour Tower - Alternate 1", "Export Check");
        try
        {
            ProgramFixture.Client(c => c.ImportFromQuotePro("Export Check"));
            var screen = program.Screen(s => s.lstTags.Items.Count > 0);
            // The export screen lists tag items by name, not TagEntity items.
            Assert.Equal(new[] { "AHU-01" }, program.OnUi(() => screen.lstTags.Items.OfType<tag>().Select(t => t.name).ToArray()));
            program.OnUi(() => { screen.Close(); return 0; });
        }
        finally
        {
            service.RemoveQuoteMapping("Q-5002", "", "Export Check");
        }
    }

    [Fact]
    public void Export_while_a_screen_is_open_leaves_its_project_alone()
    {
        ProgramFixture.Client(c => c.ImportToHybris("Plant Room A"));
        var screen = program.Screen(s => s.lstTags.Items.Count > 0);
        // The "already open" boxes are closed as they come up.
        var boxes = new System.Collections.Generic.List<string>();
        // From 300 ms on, every 300 ms a timer thread closes on the UI thread any form other than
        // Host and the quote screen, recording its title. Disposing the timer after the call stops
        // it.
        using (new System.Threading.Timer(_ => program.OnUi(() =>
        {
            foreach (var box in Application.OpenForms.OfType<Form>().Where(f => f != program.Host && !(f is hybrisTabs)).ToList()) { boxes.Add(box.Text); box.Close(); }
            return 0;
        }), null, 300, 300))
            ProgramFixture.Client(c => c.ImportFromQuotePro("Export Check"));
        // ServiceForm's static state still holds the open import's project, not the export
        // request.
        Assert.Equal(("Plant Room A", false), (ServiceForm.ProjectName, ServiceForm.IsExportFromHybris));
        Assert.Equal(2, boxes.Count);
        program.OnUi(() => { screen.Close(); return 0; });
    }

    [Fact]
    public void A_failing_catalogue_shows_its_message_and_the_screen_stays_open()
    {
        ProgramFixture.Client(c => c.ImportToHybris("No Such Project"));
        // The screen counts as loaded once a message has arrived, not once tags are listed.
        var screen = program.Screen(s => !program.Messages.IsEmpty);
        Assert.StartsWith("Error in LegacyECATIntegration Component", program.Messages.Single());
        // IsDisposed being false shows the screen stayed open after the error, and the screen is
        // then closed.
        Assert.True(program.OnUi(() => { bool open = !screen.IsDisposed; screen.Close(); return open; }));
    }
}
