using System;

namespace events
{
    public class RfidEventListenerImpl
    {
        public RfidEventListenerImpl()
        {
        }

        /// <summary>
        /// Prints tagData alone; the antenna, distance and host arguments do not appear in the
        /// output.
        /// </summary>
        public void handleData(String tagData, int antennaID, int scanDistance, String hostName)
        {
            //Invoked on receiving each RFID Tag ID
            Console.WriteLine("Read Tag:" + tagData);
        }
    
        /// <summary>
        /// The event is printed as its raw integer code.
        /// </summary>
        public void handleReaderEvent(int readerEvent)
        {
            //Inovked on reader events
            Console.WriteLine("Reader Event:" + readerEvent.ToString());
        }

        public void handleWriteStatus(bool writeStatus)
        {
            //Invoked when Tag write is complete
            Console.WriteLine("Write status:" + writeStatus.ToString());
        }
    }
}
