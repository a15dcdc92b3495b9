/*
 * Overrides the AfterProcessingComplete hook of SINCycleReceiver, passing the context and output
 * to the base method and returning its result unchanged.
 */
using System.Windows.Forms;
using SPSIN;

 namespace SINCycleSample

{
   public class SINCycleSample:SINCycleReceiver

	{
     public   override string AfterProcessingComplete(SINCycleContext  context,string Output)
        {
                //call base back for the normal processing
                Output = base.AfterProcessingComplete(context, Output);
                return Output;
		}
	}
 }
