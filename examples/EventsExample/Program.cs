// The RFID event listener's three handlers, as a reader program calls them.
using events;

var listener = new RfidEventListenerImpl();
listener.handleData("E200-3412-0123-4567-8900-ABCD", 1, 30, "reader-1");
listener.handleReaderEvent(2);
listener.handleWriteStatus(true);
