-- The control panel's startup script: the screens' themed controls and the services they use registered (the rental
-- application's setup), then the staff login, then the control panel.
kernel.setup_the_rental_application()
kernel.showlogin()
