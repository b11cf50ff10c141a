namespace IxroVo.ControlLibrary
{
     public enum IxroVoMessageBoxButton
        {
            OK,
            OKCancel,
            YesNO,
            YesNoCancel
        }

     public enum IxroVoMessageBoxDefaultButton
     {

         None,
      
         OK,
         
         Cancel,
      
         Yes,
     
         No

     }
     /// <summary>
     /// None is the value the notice window starts with and never changes.
     /// </summary>
     public enum IxroVoMessageBoxResult
     {
         None,
         OK,
         Cancel,
         Yes,
         No
     
     }


     /// <summary>
     /// Each value selects an image path in IxroVoMessageBox.Show. Adding a value there without a
     /// case leaves ImagePath unset.
     /// </summary>
     public enum IxroVoMessageBoxImage
     {
         None,
         Error,
         Question,
         Warning,
         Information

     }
}
