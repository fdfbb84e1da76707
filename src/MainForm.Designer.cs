namespace PandaTVRecorder
{
    partial class MainForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxRoomID = new System.Windows.Forms.TextBox();
            this.buttonRecord = new System.Windows.Forms.Button();
            this.labelRoom = new System.Windows.Forms.Label();
            this.labelState = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBoxRoomID
            // 
            this.textBoxRoomID.Location = new System.Drawing.Point(12, 12);
            this.textBoxRoomID.Name = "textBoxRoomID";
            this.textBoxRoomID.Size = new System.Drawing.Size(180, 21);
            this.textBoxRoomID.TabIndex = 0;
            // 
            // buttonRecord
            // 
            this.buttonRecord.Location = new System.Drawing.Point(204, 11);
            this.buttonRecord.Name = "buttonRecord";
            this.buttonRecord.Size = new System.Drawing.Size(90, 23);
            this.buttonRecord.TabIndex = 1;
            this.buttonRecord.Text = "开始录制";
            this.buttonRecord.UseVisualStyleBackColor = true;
            this.buttonRecord.Click += new System.EventHandler(this.buttonRecord_Click);
            // 
            // labelRoom
            // 
            this.labelRoom.AutoSize = true;
            this.labelRoom.Location = new System.Drawing.Point(12, 46);
            this.labelRoom.Name = "labelRoom";
            this.labelRoom.Size = new System.Drawing.Size(65, 12);
            this.labelRoom.TabIndex = 2;
            this.labelRoom.Text = "请输入房间号";
            // 
            // labelState
            // 
            this.labelState.AutoSize = true;
            this.labelState.Location = new System.Drawing.Point(12, 72);
            this.labelState.Name = "labelState";
            this.labelState.Size = new System.Drawing.Size(29, 12);
            this.labelState.TabIndex = 3;
            this.labelState.Text = "就绪";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(306, 100);
            this.Controls.Add(this.labelState);
            this.Controls.Add(this.labelRoom);
            this.Controls.Add(this.buttonRecord);
            this.Controls.Add(this.textBoxRoomID);
            this.Name = "MainForm";
            this.Text = "熊猫直播录制";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBoxRoomID;
        private System.Windows.Forms.Button buttonRecord;
        private System.Windows.Forms.Label labelRoom;
        private System.Windows.Forms.Label labelState;
    }
}
