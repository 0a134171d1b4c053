/*
 * Drives the quote form. On show it builds the commerce client and the catalogue service, reads
 * any quote mapping of ServiceForm's project, and fills the tag list with either the mapped
 * quote's commerce tags (export) or the project's catalogue tags (import). In import mode the user
 * searches commerce projects and picks one to load its quotes. The user then checks tags and
 * submits: the tags become an XML document that is posted, and the project-to-quote link is
 * recorded. In export mode, selecting a tag shows its XML and Remove Link drops the mapping. The
 * fields hybris, service and mapping are set in LoadProject and shared by every handler, and each
 * handler sends its failures to Report.
 */
using HybrisConnect.Component;
using HybrisConnect.Model;
using MIRENO;
using MIRENO.Model.UI;
using Mireno.Common;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Mireno.UI.Tests")]

namespace MIRENO_UI
{
    /// <summary>
    /// Quote Module Interface: sends chosen catalogue tags of ServiceForm's project to a commerce
    /// quote (import), or lists the tags of the quote mapped to the project (export).
    /// </summary>
    public partial class hybrisTabs : Form
    {
        /// <summary>
        /// As an internal static delegate it can be replaced from the test assembly that
        /// InternalsVisibleTo admits; every message the form shows goes through it.
        /// </summary>
        internal static Func<string, DialogResult> ShowMessage = text =>
            MessageBox.Show(text, "Quote Module Interface", MessageBoxButtons.OK, MessageBoxIcon.Information);

        private HybrisService hybris;
        private Service service;
        /// <summary>
        /// Null until LoadProject or Submit reads a mapping; when set, its ids win over the combo
        /// selections in Submit and the search group is disabled.
        /// </summary>
        private QuoteMapper mapping;

        public hybrisTabs()
        {
            InitializeComponent();
            lblProject.Text = "Ecat Project : " + ServiceForm.ProjectName;
            // LoadProject runs on Shown, after the form is first displayed, and creates hybris and
            // service; the other handlers use those fields and so rely on Shown having run.
            Shown += async (s, e) => await LoadProject();
            btnSearch.Click += async (s, e) => await SearchProjects();
            cmbProjects.SelectionChangeCommitted += async (s, e) => await ChooseProject();
            btnSubmit.Click += async (s, e) => await Submit();
            // Detail is fetched only in export mode, where the list holds commerce tag objects; in
            // import mode it holds TagEntity items.
            lstTags.SelectedIndexChanged += async (s, e) => { if (ServiceForm.IsExportFromHybris) await ShowTag(); };
            btnRemove.Click += (s, e) => RemoveLink();
            btnClose.Click += (s, e) => Close();
        }

        internal async Task LoadProject()
        {
            try
            {
                // Credentials come from the HybrisUser and HybrisPassPhrase app settings.
                hybris = new HybrisService(ConfigurationManager.AppSettings["HybrisUser"], ConfigurationManager.AppSettings["HybrisPassPhrase"]);
                service = new Service(ServiceForm.IsNgEcat);
                // The mapping is read only when the mapped check answers true, so an unmapped
                // project leaves mapping null.
                if (service.IsProjectMappedQ(ServiceForm.ProjectId, ServiceForm.ProjectName))
                    mapping = service.GetQuoteMappingByProjectId(ServiceForm.ProjectId, ServiceForm.ProjectName);
                // The modes show separate controls: import shows Submit and the search group,
                // export shows Remove Link and the detail box, which sits at the same spot as the
                // group.
                btnSubmit.Visible = grpSearch.Visible = !ServiceForm.IsExportFromHybris;
                btnRemove.Visible = txtDetail.Visible = ServiceForm.IsExportFromHybris;
                if (mapping != null)
                {
                    lblQuote.Text = "Quote : " + mapping.QuoteName;
                    // An existing link fixes the quote, so searching is turned off and Submit
                    // reuses the mapped ids.
                    grpSearch.Enabled = false;
                }
                if (ServiceForm.IsExportFromHybris)
                {
                    if (mapping == null)
                    {
                        ShowMessage("Ecat Project : " + ServiceForm.ProjectName + " is not linked to a quote.");
                        return;
                    }
                    tags quoteTags = await hybris.GetHybisTags(mapping.HybrisProjectId, mapping.HybrisQuoteId);
                    lstTags.DisplayMember = "name";
                    // A null reply or a missing tag array adds nothing instead of throwing.
                    lstTags.Items.AddRange(quoteTags?.tag ?? new tag[0]);
                }
                else
                {
                    bool isXrProject = false;
                    TagEntityList projectTags = service.GetTags(ServiceForm.ProjectName, ServiceForm.ProjectId, ref isXrProject);
                    // Display members differ because the item types differ; Submit and ShowTag
                    // pick items out by these types.
                    lstTags.DisplayMember = "TagName";
                    lstTags.Items.AddRange((projectTags?.TAG ?? new List<TagEntity>()).ToArray());
                }
            }
            catch (Exception ex) { Report(ex); }
        }

        internal async Task SearchProjects()
        {
            if (string.IsNullOrWhiteSpace(txtSearch.Text))
            {
                ShowMessage("Please enter a project name to search.");
                return;
            }
            try
            {
                projects found = await hybris.SearchHybisProject(txtSearch.Text);
                // Quotes are cleared too, so quotes of an earlier project never sit under new
                // search results.
                cmbProjects.Items.Clear();
                cmbQuotes.Items.Clear();
                cmbProjects.Items.AddRange(found?.project ?? new project[0]);
                if (cmbProjects.Items.Count == 0)
                    ShowMessage("No project found for : " + txtSearch.Text);
            }
            catch (Exception ex) { Report(ex); }
        }

        internal async Task ChooseProject()
        {
            // With no project item selected, nothing is fetched.
            if (!(cmbProjects.SelectedItem is project chosen))
                return;
            try
            {
                quotes found = await hybris.GetQuotes(chosen.id);
                cmbQuotes.Items.Clear();
                cmbQuotes.Items.AddRange(found?.quote ?? new quote[0]);
            }
            catch (Exception ex) { Report(ex); }
        }

        internal async Task Submit()
        {
            // Only TagEntity items count, so an empty check list stops at the first test below.
            List<TagEntity> chosenTags = lstTags.CheckedItems.OfType<TagEntity>().ToList();
            // Each value prefers the mapping and falls back to the combo selection; e.g. with no
            // mapping and a quote chosen, quoteId is that quote's uid and quoteName its name.
            string hybrisProjectId = mapping?.HybrisProjectId ?? (cmbProjects.SelectedItem as project)?.id;
            string quoteId = mapping?.HybrisQuoteId ?? (cmbQuotes.SelectedItem as quote)?.uid;
            string quoteName = mapping?.QuoteName ?? (cmbQuotes.SelectedItem as quote)?.name;
            if (chosenTags.Count == 0)
            {
                ShowMessage("Please select at least one tag.");
                return;
            }
            if (hybrisProjectId == null || quoteId == null)
            {
                ShowMessage("Please select a project and a quote.");
                return;
            }
            try
            {
                // A new link is refused when the chosen quote is already mapped; with a mapping in
                // place the check is skipped, since the ids are the mapped ones.
                if (mapping == null && service.IsQuoteMappedQ(quoteId))
                {
                    ShowMessage("Quote : " + quoteName + " is already linked to another Ecat project.");
                    return;
                }
                HybrisEntity quoteXml = service.GetHybrisXmlByTags(ServiceForm.ProjectName, chosenTags, hybrisProjectId, quoteId);
                HybrisEntity reply = await hybris.SubmitTagsToHybris(ToXml(quoteXml));
                // The link is written only after the post returns; an exception from the post
                // skips it and goes to Report.
                service.QuoteMappingUpdate(hybrisProjectId, quoteId, ServiceForm.ProjectId, true, quoteName, ServiceForm.ProjectName);
                // Reread so later handlers and a repeat Submit use the stored link.
                mapping = service.GetQuoteMappingByProjectId(ServiceForm.ProjectId, ServiceForm.ProjectName);
                lblQuote.Text = "Quote : " + quoteName;
                grpSearch.Enabled = false;
                // Reply messages are shown one per line; a null reply or null MESSAGES shows a
                // fixed confirmation.
                ShowMessage(string.Join(Environment.NewLine, reply?.MESSAGES ?? new[] { "Tags submitted." }));
            }
            catch (Exception ex) { Report(ex); }
        }

        internal async Task ShowTag()
        {
            if (!(lstTags.SelectedItem is tag chosen))
                return;
            try
            {
                // Uses the mapping's ids, which LoadProject set before it filled this list in
                // export mode.
                txtDetail.Text = ToXml(await hybris.GetHybisTag(mapping.HybrisProjectId, mapping.HybrisQuoteId, chosen.id));
            }
            catch (Exception ex) { Report(ex); }
        }

        internal void RemoveLink()
        {
            if (mapping == null)
            {
                ShowMessage("Ecat Project : " + ServiceForm.ProjectName + " is not linked to a quote.");
                return;
            }
            try
            {
                // Local state is cleared only after the store removal returns; on an exception
                // mapping and list stay as they were.
                service.RemoveQuoteMapping(mapping.HybrisQuoteId, ServiceForm.ProjectId, ServiceForm.ProjectName);
                mapping = null;
                lstTags.Items.Clear();
                lblQuote.Text = "";
                ShowMessage("Link removed.");
            }
            catch (Exception ex) { Report(ex); }
        }

        private static string ToXml(HybrisEntity entity)
        {
            using (StringWriter writer = new StringWriter())
            {
                // No declaration: a StringWriter would declare utf-16 for text sent as UTF-8.
                using (System.Xml.XmlWriter xml = System.Xml.XmlWriter.Create(writer, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true }))
                    new XmlSerializer(typeof(HybrisEntity)).Serialize(xml, entity);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Logs the full exception and shows the user only the HybrisException's ErrorDescription,
        /// or otherwise the exception message.
        /// </summary>
        private static void Report(Exception ex)
        {
            LogHelper.WriteDebugLog(ex.ToString());
            ShowMessage(ex is HybrisException hybrisError ? hybrisError.ErrorDescription : ex.Message);
        }
    }
}
