using System.Windows;
using System.Windows.Threading;

namespace ValreTra.FarmManager.UI
{
    /// <summary>
    /// Shows a message in the shell's modal area and waits in a nested dispatcher frame until it
    /// is answered, so Show returns the chosen button as MessageBox.Show does.
    /// </summary>
    public class MessageBoxViewModel : ModalViewModelBase, IMessageBox
    {
        private DispatcherFrame frame;
        private MessageBoxResult result;
        private MessageBoxButton buttons;

        public MessageBoxViewModel()
        {
            // Closing the box, by a button or through the shell, ends the wait in Show.
            DidClose += (sender, args) =>
            {
                if (frame != null)
                    frame.Continue = false;
            };
        }

        public IMessageBoxContext Context { get; private set; }

        string text;
        public string Text
        {
            get { return text; }
            private set
            {
                text = value;
                NotifyOfPropertyChange(() => Text);
            }
        }

        string caption;
        public string Caption
        {
            get { return caption; }
            private set
            {
                caption = value;
                NotifyOfPropertyChange(() => Caption);
            }
        }

        public bool ShowOk => buttons == MessageBoxButton.OK || buttons == MessageBoxButton.OKCancel;

        public bool ShowCancel => buttons == MessageBoxButton.OKCancel || buttons == MessageBoxButton.YesNoCancel;

        public bool ShowYes => buttons == MessageBoxButton.YesNo || buttons == MessageBoxButton.YesNoCancel;

        public bool ShowNo => ShowYes;

        public MessageBoxResult Show(string text, string caption, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult, IMessageBoxContext context)
        {
            Text = text;
            Caption = caption;
            Context = context;
            this.buttons = buttons;
            NotifyOfPropertyChange(() => ShowOk);
            NotifyOfPropertyChange(() => ShowCancel);
            NotifyOfPropertyChange(() => ShowYes);
            NotifyOfPropertyChange(() => ShowNo);

            // The shell's close button is offered only when the context asks for it; closing
            // that way answers Cancel where there is one, else the default result.
            CloseButton = context != null && context.CloseButton;
            BackButton = false;
            result = ShowCancel ? MessageBoxResult.Cancel : defaultResult;

            frame = new DispatcherFrame();
            shell.ShowInModal(this);
            Dispatcher.PushFrame(frame);
            frame = null;

            return result;
        }

        public void Ok() => Answer(MessageBoxResult.OK);

        public void Cancel() => Answer(MessageBoxResult.Cancel);

        public void Yes() => Answer(MessageBoxResult.Yes);

        public void No() => Answer(MessageBoxResult.No);

        private void Answer(MessageBoxResult answer)
        {
            result = answer;
            shell.CloseModalView(true);
        }
    }
}
