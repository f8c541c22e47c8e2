namespace Autodesk.AutoCAD.Underlay
{
    /// <summary>
    /// The attach dialog's choices kept for the next attach of the same file type: which values are
    /// specified on screen, and which item of the file was chosen.
    /// </summary>
    internal class UnderlayAttachDlgSettings
    {
        private bool m_insertionOnScreen;
        private bool m_scaleOnScreen;
        private bool m_rotationOnScreen;
        private int m_selectedItemIndex;

        public UnderlayAttachDlgSettings(bool insertionOnScreen, bool scaleOnScreen, bool rotationOnScreen, int selectedItemIndex)
        {
            m_insertionOnScreen = insertionOnScreen;
            m_scaleOnScreen = scaleOnScreen;
            m_rotationOnScreen = rotationOnScreen;
            m_selectedItemIndex = selectedItemIndex;
        }

        public bool InsertionOnScreen
        {
            get { return m_insertionOnScreen; }
        }

        public bool ScaleOnScreen
        {
            get { return m_scaleOnScreen; }
        }

        public bool RotationOnScreen
        {
            get { return m_rotationOnScreen; }
        }

        public int SelectedItemIndex
        {
            get { return m_selectedItemIndex; }
        }
    }
}
