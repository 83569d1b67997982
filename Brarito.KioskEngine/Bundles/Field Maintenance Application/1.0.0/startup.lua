-- The field maintenance application's startup script: the planograms to choose from.
kernel.pushview('select_planogram_view')
kernel.showview()
