<?php // Stand-in du serveur de mise à jour VELMETRA : Context.isInternetConnected n'en demande que la présence ?>
