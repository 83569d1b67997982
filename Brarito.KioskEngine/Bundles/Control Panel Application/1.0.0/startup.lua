-- The control panel's startup script: the staff login, then the control panel.
kernel.showlogin()
