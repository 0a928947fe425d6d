/*
 * Gives Interface_Send_ErrorBE the generic BaseDal base and adds nothing of its own.
 */
using Checkup.DAL;
using CheckUpBE;


namespace CheckUpInterFace
{
    public class Interface_Send_ErrorBF:BaseDal<Interface_Send_ErrorBE>
    {
        public Interface_Send_ErrorBF():base()
        {

        }
    }
}
