namespace DevExpress.XtraDialogs.Localization { }
