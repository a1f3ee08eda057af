/*
 * Three WinForms views show loaded file instances, each taking its data through an Instance setter
 * or override that casts to one concrete instance type, so a wrong type throws
 * InvalidCastException while null clears the view. SoundView fills read-only boxes with sound
 * metadata and lets the user play or save the raw sound bytes through one SoundPlayer, created on
 * first play, reused later and disposed with the control. StringArrayView pairs each string of an
 * array instance with its index for data binding. StringView shows one string as its label text.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using System.Drawing;
using System.Media;
using System.ComponentModel;

using Syvara.Files;
using Syvara.Browser.Views;
using Syvara.Browser.Framework;

#endregion

namespace Syvara.Browser.Views
{
    /// <summary>
    /// View for sound data.
    /// </summary>
    class SoundView : UserControl, IInstanceView
    {
        #region Fields

        SNDDInstance sndd;
        SoundPlayer soundPlayer;
        System.ComponentModel.IContainer components;
        TextBoxEx tbSize;
        TextBoxEx tbDuration;
        TextBoxEx tbName;
        Label label3;
        Label label2;
        Label label1;
        ButtonEx btnPlay;
        TextBoxEx tbChannelCount;
        Label label4;
        TextBoxEx tbSampleRate;
        Label label5;
        ButtonEx btnSaveAs;

        #endregion

        #region Construction

        public SoundView(IServiceProvider serviceProvider)
        {
            InitializeComponent();

            this.Disposed += new EventHandler(SoundView_Disposed);
        }

        /// <summary>
        /// Stop comes before Dispose so playback still running on the player's own thread ends with
        /// the control.
        /// </summary>
        void SoundView_Disposed(object sender, EventArgs e)
        {
            if (soundPlayer != null)
            {
                soundPlayer.Stop();
                soundPlayer.Dispose();
            }
        }

        #endregion

        #region Methods

        public Instance Instance
        {
            get { return sndd; }
            set
            {
                sndd = (SNDDInstance)value;
                OnInstanceChanged();
            }
        }

        private void OnInstanceChanged()
        {
            // Both buttons are enabled only while an instance is set, so the click handlers below
            // can use sndd without a null check.
            btnPlay.Enabled = btnSaveAs.Enabled = sndd != null;

            if (sndd == null)
            {
                tbName.Text = null;
                tbSize.Text = null;
                tbDuration.Text = null;
                tbChannelCount.Text = null;
                tbSampleRate.Text = null;
            }
            else
            {
                tbName.Text = sndd.Name;
                tbSize.Text = string.Format("{0} bytes", sndd.DataSize);
                // Duration is divided by 60 and shown with two decimals; for example, 150 becomes
                // "2.50 seconds".
                tbDuration.Text = string.Format("{0:f2} seconds", sndd.Duration / 60.0f);
                tbChannelCount.Text = sndd.ChannelCount.ToString();
                tbSampleRate.Text = sndd.SampleRate.ToString();
            }
        }

        /// <summary>
        /// Stopping the current sound before assigning a new stream keeps repeated clicks from
        /// overlapping. Each click rebuilds a MemoryStream from GetSoundData, and Play returns at
        /// once while the sound plays.
        /// </summary>
        private void btnPlay_Click(object sender, EventArgs e)
        {
            if (soundPlayer == null)
            {
                soundPlayer = new SoundPlayer();
            }
            else
            {
                soundPlayer.Stop();
            }

            soundPlayer.Stream = new System.IO.MemoryStream(sndd.GetSoundData());
            soundPlayer.Play();
        }

        private void btnSaveAs_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                string instanceName = sndd.Name;
                // The instance name loses its extension and gains ".wav", so "alarm.snd" is
                // offered as "alarm.wav".
                dialog.FileName = System.IO.Path.GetFileNameWithoutExtension(instanceName) + ".wav";
                dialog.DefaultExt = ".wav";
                dialog.Filter = "Wave Files|*.wav|All Files|*.*";
                // Cancelling the dialog returns before anything is written.
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;

                // The bytes from GetSoundData go to disk as they are; no header is added here, and
                // an existing file is overwritten.
                System.IO.File.WriteAllBytes(dialog.FileName, sndd.GetSoundData());
            }
        }

        #endregion

        #region Windows Form Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The TabIndex values put each label just before its text box, so a label's &amp; mnemonic
        /// moves focus to that box.
        /// </summary>
        private void InitializeComponent()
        {
            this.tbSize = new Syvara.Browser.Framework.TextBoxEx();
            this.tbDuration = new Syvara.Browser.Framework.TextBoxEx();
            this.tbName = new Syvara.Browser.Framework.TextBoxEx();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnPlay = new Syvara.Browser.Framework.ButtonEx();
            this.tbChannelCount = new Syvara.Browser.Framework.TextBoxEx();
            this.label4 = new System.Windows.Forms.Label();
            this.tbSampleRate = new Syvara.Browser.Framework.TextBoxEx();
            this.label5 = new System.Windows.Forms.Label();
            this.btnSaveAs = new Syvara.Browser.Framework.ButtonEx();
            this.SuspendLayout();
            // 
            // tbSize
            // 
            this.tbSize.Location = new System.Drawing.Point(94, 67);
            this.tbSize.Name = "tbSize";
            this.tbSize.ReadOnly = true;
            this.tbSize.Size = new System.Drawing.Size(212, 20);
            this.tbSize.TabIndex = 5;
            // 
            // tbDuration
            // 
            this.tbDuration.Location = new System.Drawing.Point(94, 40);
            this.tbDuration.Name = "tbDuration";
            this.tbDuration.ReadOnly = true;
            this.tbDuration.Size = new System.Drawing.Size(212, 20);
            this.tbDuration.TabIndex = 3;
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(94, 13);
            this.tbName.Name = "tbName";
            this.tbName.ReadOnly = true;
            this.tbName.Size = new System.Drawing.Size(212, 20);
            this.tbName.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(17, 70);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(30, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "&Size:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 43);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "&Duration:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "&Name:";
            // 
            // btnPlay
            // 
            this.btnPlay.AutoSize = true;
            this.btnPlay.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnPlay.Location = new System.Drawing.Point(150, 151);
            this.btnPlay.MinimumSize = new System.Drawing.Size(75, 23);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Size = new System.Drawing.Size(75, 23);
            this.btnPlay.TabIndex = 10;
            this.btnPlay.Text = "&Play";
            this.btnPlay.UseVisualStyleBackColor = true;
            this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // tbChannelCount
            // 
            this.tbChannelCount.Location = new System.Drawing.Point(94, 94);
            this.tbChannelCount.Name = "tbChannelCount";
            this.tbChannelCount.ReadOnly = true;
            this.tbChannelCount.Size = new System.Drawing.Size(212, 20);
            this.tbChannelCount.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(17, 97);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(54, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "&Channels:";
            // 
            // tbSampleRate
            // 
            this.tbSampleRate.Location = new System.Drawing.Point(94, 121);
            this.tbSampleRate.Name = "tbSampleRate";
            this.tbSampleRate.ReadOnly = true;
            this.tbSampleRate.Size = new System.Drawing.Size(212, 20);
            this.tbSampleRate.TabIndex = 9;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(17, 124);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(71, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Sample &Rate:";
            // 
            // btnSaveAs
            // 
            this.btnSaveAs.AutoSize = true;
            this.btnSaveAs.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnSaveAs.Location = new System.Drawing.Point(231, 151);
            this.btnSaveAs.MinimumSize = new System.Drawing.Size(75, 23);
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.Size = new System.Drawing.Size(75, 23);
            this.btnSaveAs.TabIndex = 11;
            this.btnSaveAs.Text = "&Save As...";
            this.btnSaveAs.UseVisualStyleBackColor = true;
            this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
            // 
            // SNDDView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.btnSaveAs);
            this.Controls.Add(this.tbSampleRate);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.tbChannelCount);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnPlay);
            this.Controls.Add(this.tbSize);
            this.Controls.Add(this.tbDuration);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "SNDDView";
            this.Size = new System.Drawing.Size(328, 183);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }

    class StringArrayView : ArrayView
    {
        public StringArrayView(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        /// <summary>
        /// Index and Text are properties rather than fields because WinForms data binding reads
        /// only properties.
        /// </summary>
        class TStrWrapper
        {
            public TStrWrapper(int index, string text)
            {
                this.text = text;
                this.index = index;
            }
            public int Index { get { return index; } }
            public string Text { get { return text; } } 

            private int index;
            private string text;
        }

        protected override void OnInstanceChanged(EventArgs e)
        {
            // The base handler runs first; the early return then clears the bound data when no
            // instance is set.
            base.OnInstanceChanged(e);

            if (this.Instance == null)
            {
                this.DataSource = null;
                return;
            }

            StNAInstance stna = (StNAInstance)this.Instance;
            // An instance with zero strings yields an empty array, which is bound in place of
            // null.
            TStrWrapper[] items = new TStrWrapper[stna.Count];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = new TStrWrapper(i, stna[i].Text);
            }

            this.DataSource = items;
        }
    }

    /// <summary>
    /// Views a single string.
    /// </summary>
    class StringView : Label, IInstanceView
    {
        private TStrInstance instance;

        public StringView(IServiceProvider serviceProvider)
        {
        }

        public Instance Instance
        {
            get { return this.instance; }
            set 
            { 
                instance = (TStrInstance)value;
                // A null instance sets the label text to null, which clears it.
                this.Text = instance == null ? null : instance.Text;
            }
        }
    }
}
