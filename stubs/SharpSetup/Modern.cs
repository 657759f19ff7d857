// Stand-in for SharpSetup.UI.Forms.Modern: a wizard window that shows its steps one at a time with a
// Next button, and the step base class with its top banner (pbTop) and its Entered and MoveNext events.
// Only what the e-invoice wizard steps use.
using System;
using System.Drawing;
using System.Windows.Forms;
using SharpSetup.Base;

namespace SharpSetup.UI.Forms.Modern
{
    public class ModernActionStep : UserControl
    {
        protected PictureBox pbTop;

        public ModernActionStep()
        {
            pbTop = new PictureBox { Name = "pbTop", Dock = DockStyle.Top, Height = 56, SizeMode = PictureBoxSizeMode.StretchImage };
            Controls.Add(pbTop);
        }

        public Wizard Wizard { get; internal set; }

        /// <summary>Raised when the step is shown.</summary>
        public event EventHandler<EventArgs> Entered;

        /// <summary>Raised when Next is pressed on the step; a handler may refuse the move.</summary>
        public event EventHandler<ChangeStepEventArgs> MoveNext;

        internal void OnEntered() => Entered?.Invoke(this, EventArgs.Empty);

        internal bool OnMoveNext()
        {
            var e = new ChangeStepEventArgs();
            MoveNext?.Invoke(this, e);
            return e.Continue;
        }
    }

    public class Wizard : Form
    {
        private readonly ModernActionStep[] _steps;
        private int _current = -1;

        public Wizard(string title, params ModernActionStep[] steps)
        {
            Text = title;
            _steps = steps;
            var next = new Button { Name = "btnNext", Text = "İleri >", Anchor = AnchorStyles.Right | AnchorStyles.Top, Size = new Size(90, 26) };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            next.Location = new Point(buttons.Width - 100, 7);
            next.Click += (s, e) => Next();
            buttons.Controls.Add(next);
            var size = Size.Empty;
            foreach (var step in steps)
            {
                step.Wizard = this;
                step.Visible = false;
                step.Dock = DockStyle.Fill;
                size = new Size(Math.Max(size.Width, step.Width), Math.Max(size.Height, step.Height));
                Controls.Add(step);
            }
            Controls.Add(buttons);
            ClientSize = new Size(size.Width, size.Height + buttons.Height);
            AcceptButton = next;
            Load += (s, e) => ContinueMove();
        }

        public ModernActionStep CurrentStep => _current >= 0 && _current < _steps.Length ? _steps[_current] : null;

        /// <summary>The Next button: the step shown decides whether the wizard moves on.</summary>
        public void Next()
        {
            if (CurrentStep != null && CurrentStep.OnMoveNext()) ContinueMove();
        }

        /// <summary>Goes on to the following step without asking the one shown (a step skips itself with it);
        /// past the last step the wizard closes.</summary>
        public void ContinueMove()
        {
            if (CurrentStep != null) CurrentStep.Visible = false;
            if (++_current >= _steps.Length)
            {
                Close();
                return;
            }
            CurrentStep.Visible = true;
            CurrentStep.OnEntered();
        }
    }
}
