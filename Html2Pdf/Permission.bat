@echo off
rem Lets the signed-in user run the browser that prints the PDFs. Html2Pdf fills in the user and the
rem browser path, writes the filled-in copy to the system folder and runs that copy.
icacls "[PATH]" /grant "[USER]:(RX)"
