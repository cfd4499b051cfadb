/*
 * Holds the data objects of the repeater test list. TestItems is a bindable row for one test case.
 * The setters of ID, ItemName, ItemDesc and IsSelected announce both their own change and one for
 * the derived ModelDisplay, so a bound list refreshes both. UpItemsFunc and DownItemsFunc are
 * plain holders that pair a direction string with a function index, plus a timeout or an OTP
 * string.
 */
using System;
using System.ComponentModel;
using HDCP2xBasic;

namespace Modules.Repeater
{
    public class TestItems : INotifyPropertyChanged, Infrastructure.Controls.ITestItem
    {
        private delegate int _pFunc();

        /// <summary>
        /// Nullable, so besides true and false it can hold null; ModelDisplay then prints an empty
        /// value for it.
        /// </summary>
        private bool? _isSelected;
        private int      _ID;
        private string _ItemName;
        private string _IsOutVideo;
        private String _TestResult;
        private string _ItemDesc;

        public bool? IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        public int ID
        {
            get { return _ID; }
            set
            {
                _ID = value;
                OnPropertyChanged("ID");
            }
        }

        /// <summary>
        /// Test Element's name
        /// </summary>
        public string ItemName
        {
            get { return _ItemName; }
            set
            {
                _ItemName = value;
                OnPropertyChanged("ItemName");
            }
        }

        /// <summary>
        /// Test Element's Description
        /// </summary>
        public string ItemDesc
        {
            get { return _ItemDesc; }
            set
            {
                _ItemDesc = value;
                OnPropertyChanged("ItemDesc");
            }
        }

        /// <summary>
        /// DetectVideoCheckResult compares this against "O" to decide whether video output is
        /// expected. Setting it raises no PropertyChanged, so bound views are not told of changes.
        /// </summary>
        public string IsOutVideo
        {
            get { return _IsOutVideo; }
            set 
            {  
                _IsOutVideo = value; 
            }
        }

        /// <summary>
        /// Test Element's result
        /// </summary>
        public String TestResult
        {
            get { return _TestResult; }
            // Like IsOutVideo, assigning here raises no PropertyChanged.
            set { _TestResult = value; }
        }

        public String ModelDisplay
        {
            get
            {
                // Name and description are joined by a space and padded to at least 20 characters,
                // never cut. For example, ItemName "3A-01" with an empty ItemDesc gives "3A-01 "
                // plus 14 spaces, while longer text passes through whole.
                string str = String.Format("{0} {1}", ItemName, ItemDesc).PadRight(20);
                return String.Format("ID={0}: ItemDesc= {1}, IsSelected= {2}", ID, str, IsSelected);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String propertyName)
        {
            // The null check skips raising when nothing is subscribed. Each change is reported
            // twice: under its own name and as ModelDisplay, because that computed property reads
            // ID, ItemName, ItemDesc and IsSelected and has no setter of its own to announce it.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                PropertyChanged(this, new PropertyChangedEventArgs("ModelDisplay"));
            }
        }
    }

    public class UpItemsFunc
    {
        private string _Dir;
        private uint _TimeOut;
        private FuncList_Indx _Func_Indx;

        /// <summary>
        /// Repeater upstream verification register direction
        /// 
        /// </summary>
        public string Dir
        {
            get { return _Dir; }
            set { _Dir = value; }
        }

        /// <summary>
        /// Test Element in upstream register direction
        /// </summary>
        public FuncList_Indx Func_Indx
        {
            get { return _Func_Indx; }
            set { _Func_Indx = value; }
        }

        public uint TimeOut
        {
            get { return _TimeOut; }
            set { _TimeOut = value; }
        }
    }
    /// <summary>
    /// Downstream counterpart of UpItemsFunc: it has an OTP string instead of a timeout, and its
    /// function index is a Repeater_DownFunc_Indx.
    /// </summary>
    public class DownItemsFunc
    {
        private string _Dir;
        Repeater_DownFunc_Indx _Func_Indx;
        private string _OTP;

        public string Dir
        {
            get { return _Dir; }
            set { _Dir = value; }
        }

        public Repeater_DownFunc_Indx Func_Indx
        {
            get { return _Func_Indx; }
            set { _Func_Indx = value; }
        }

        public string OTP
        {
            get { return _OTP; }
            set { _OTP = value; }
        }
    }
}
