/*
 * Shows a news notice whose title, text and button caption depend on the sub and logger flags. Its
 * button publishes a request to run the News menu action. Init fills the named text blocks and the
 * button from Texts, so it must run after the constructor has loaded the page. Texts is static and
 * reads no other state of the page. With sub false it picks a translation by the current language
 * name and falls back to English for names it does not list. With sub true it returns fixed
 * English text chosen by the logger flag.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Calretec.BusinessLogic;

namespace Calretec.WinUI;

public sealed partial class NewsBlockView : Page
{
    public NewsBlockView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Init the block view according current program state
    /// </summary>
    public void Init(bool sub, bool logger)
    {
        (Title.Text, Text.Text, string btn_txt) = Texts(sub, logger);
        // The third tuple part lands in a new local and becomes the button's content.
        OpenNewsBtn.Content = btn_txt;
    }

    /// <summary>
    /// The title, text and button caption of the news for the program's state (a subscription or
    /// none); the news panel of the main window shows them too.
    /// </summary>
    public static (string title, string text, string button) Texts(bool sub, bool logger)
    {
        // Every branch below assigns all three, so each is set when the method returns.
        string title, text, btn_txt;

        if (!sub)
        {
            // Matched against lowercase language names; any other value, such as "english", takes
            // the default branch.
            switch (uPhoto.ResourceStrings.CurrentLang)
            {
                case "ukrainian":
                    title = "Увага!";
                    text = "Найближчим часом буде переведено на платну основу.";
                    btn_txt = "Детальніше";
                    break;
                case "belarusian":
                    title = "Увага!";
                    text = "Текст паведамлення.";
                    btn_txt = "Тэкст кнопкі";
                    break;
                case "spanish":
                    title = "Atención!";
                    text = "Próximamente se convertirá a pagado.";
                    btn_txt = "Más info";
                    break;
                case "polish":
                    title = "Uwaga!";
                    text = "Wkrótce zostanie przeniesiony na płatną podstawę.";
                    btn_txt = "Dowiedz się jeszcze";
                    break;
                case "french":
                    title = "Attention!";
                    text = "Sera prochainement passé sur une base payante.";
                    btn_txt = "Détails";
                    break;
                case "italian":
                    title = "Отгенція!";
                    text = "Ben presto verrà trasferito su base a pagamento.";
                    btn_txt = "Maggiori informazioni";
                    break;
                case "arabic":
                    title = "إنتباه!";
                    text = "سيتم تحويل البرنامج نحو قريبا إلى مصدر للمدفوعات.";
                    btn_txt = "المزيد";
                    break;
                default:
                    title = "Attention!";
                    text = "Soon will be switched to a paid base.";
                    btn_txt = "More details";
                    break;
            }
        }
        else
        {
            // The language is not consulted here: logger false gives the premium offer, logger
            // true the unlock-settings text.
            if (!logger)
            {
                title = "Premium offer!";
                text = "Get a paid plan and get extended options.";
                btn_txt = "See the offer";
            }
            else
            {
                title = "Get access to full possibilities!";
                text = "Unblock settings by subscription to unleash your full potential.";
                btn_txt = "General subscription";
            }
        }

        return (title, text, btn_txt);
    }

    private void OnOpenNews(object sender, RoutedEventArgs e)
    {
        // The same "News" action is published whichever text is shown.
        Messages.Instance.Publish(new MenuExecuteAction("News"));
    }
}
