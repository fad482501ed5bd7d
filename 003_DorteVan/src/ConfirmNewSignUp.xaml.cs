namespace DorteVan
{
    using SeldaTra;
    using System;
    using System.Data;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for ConfirmNewSignUp.xaml
    /// </summary>
    public partial class ConfirmNewSignUp : Window
    {
        string domain = "";
        static int value;
        DataTable DomainDetails;
        private OC_SignUp oC_SignUp;

        public ConfirmNewSignUp(string domain)
        {
            InitializeComponent();
            this.domain = domain;
        }

        public ConfirmNewSignUp(DataTable DomainDetails, OC_SignUp oC_SignUp)
        {
            InitializeComponent();
            this.oC_SignUp = oC_SignUp;
            this.DomainDetails = DomainDetails;

            try
            {
                if (DomainDetails != null)
                {
                    oC_SignUp.strdomainURL = string.Empty;

                    if (DomainDetails.Rows.Count == 1)
                    {
                        TextBlock txt = new TextBlock();
                        txt.Text = DomainDetails.Rows[0]["domain_url"].ToString() + " (" + DomainDetails.Rows[0]["active_users"].ToString() + ", " + DomainDetails.Rows[0]["domain_bill_status"].ToString() + ")";
                        txt.FontSize = 15;
                        txt.Tag = DomainDetails.Rows[0]["domain_url"].ToString();
                        txt.Margin = new Thickness(0, 5, 0, 5);
                        txt.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF432C7E"));
                        stcDomains.Children.Add(txt);

                        oC_SignUp.strdomainURL = DomainDetails.Rows[0]["domain_url"].ToString();
                    }
                    else
                    {
                        foreach (DataRow dr in DomainDetails.Rows)
                        {
                            RadioButton rdButton = new RadioButton();
                            rdButton.Content = dr["domain_url"].ToString() + " (" + dr["active_users"].ToString() + ", " + dr["domain_bill_status"].ToString() + ")";
                            rdButton.Style = (Style)FindResource("RadioButtonStyle");
                            rdButton.FontSize = 15;
                            rdButton.Tag = dr["domain_url"].ToString();
                            rdButton.Margin = new Thickness(0, 5, 0, 5);
                            rdButton.Checked += new RoutedEventHandler(rdDomainName_Checked);
                            rdButton.GroupName = "rdButton";
                            rdButton.Foreground = new SolidColorBrush(Helper.returnBrushColor("#FF343434"));
                            rdButton.Cursor = Cursors.Hand;
                            stcDomains.Children.Add(rdButton);
                        }

                    }


                    if (DomainDetails.Rows.Count > 2)
                    {
                        brdDomain.BorderThickness = new Thickness(1);
                    }
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                throw ex;
#endif
            }
        }

        private void rdDomainName_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton rb = sender as RadioButton;
                oC_SignUp.strdomainURL = rb.Tag as string;
            }
            catch (Exception ex)
            {
#if DEBUG
                throw ex;
#endif
            }
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(oC_SignUp.strdomainURL))
            {
                value = 0;
                this.Close();
            }
            else
                ConnectorHelper.ShowMessage("Please select domain.", oC_SignUp.oC_UC_Login.uC_LoginScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", this, "");
        }

        private void btnDomainCrt_Click(object sender, RoutedEventArgs e)
        {
            value = 1;
            this.Close();
        }

        internal int GetInfo()
        {
            return value;
        }
    }
}
